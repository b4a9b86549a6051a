/*
 * Keeps a first-in first-out pool of ball objects that survives scene loads. init must run first:
 * it takes the game panel of the first mode manager that is not null as the parent and empties the
 * list. popBall reuses the oldest parked ball, or creates one if the pool is empty, and moves it
 * under that parent. pushBall parks a ball off-screen at x=1000.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ObjectPool : Singleton<ObjectPool>{
  public GameObject ball;
  public GameObject parent;

  public GameObject brickReck;

  [SerializeField]
  private List<GameObject> ballList = new List<GameObject>();

  void Awake(){
  	DontDestroyOnLoad (gameObject);
  }

  public void init(){
    if(Vars.gameManager != null){
      parent = Vars.gameManager.gamePanel;
    }else if(Vars.oneShotManager != null){
      parent = Vars.oneShotManager.gamePanel;
    }else if(Vars.classicManager != null){
      parent = Vars.classicManager.gamePanel;
    }else if(Vars.multiManager != null){
      parent = Vars.multiManager.gamePanel;
    }
    // Clear only drops the references; it does not destroy the objects.
    ballList.Clear();
  }

  private GameObject createBall(){
    GameObject go = NGUITools.AddChild(parent, ball);
    go.transform.localPosition = new Vector3(1000f,0f,0f);
    return go;
  }

  public void pushBall(GameObject item){
    item.transform.localPosition = new Vector3(1000f,0f,0f);
    item.transform.parent = gameObject.transform.parent;
    ballList.Add(item);
  }

  public GameObject popBall(){
    // When the pool is empty, one new ball is created and then popped straight away, so popBall
    // never returns null once a parent is set.
    if(ballList.Count == 0){
      ballList.Add( createBall());
    }

    GameObject item = ballList[0];
    ballList.RemoveAt(0);
    item.transform.parent = parent.transform;
    return item;
  }
}
