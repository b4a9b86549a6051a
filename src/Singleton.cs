/*
 * Lazily finds, or else creates, one component of type T. The first access searches the scene; if
 * nothing is found it makes a GameObject named after T, adds T and keeps it across scene loads.
 * The lock guards that lookup and creation. Once an instance of this closed type is destroyed,
 * Instance returns null for that T from then on.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static object _lock = new object();
	private static T _instance = default(T);
	/// <summary>
	/// Static fields belong to each closed generic type, so each T has its own flag.
	/// </summary>
	private static bool applicationIsQuitting = false;


	public static T Instance {
		get {
			if (applicationIsQuitting) {
				return null;
			}

			lock (_lock) {
				if (_instance == null) {
					_instance = (T)FindObjectOfType(typeof(T));
					
					// With duplicates present, the first one found is returned and creation is
					// skipped.
					if (FindObjectsOfType(typeof(T)).Length > 1) {
						return _instance;
					}
					
					if (_instance == null) {
						GameObject singleton = new GameObject();
						_instance = singleton.AddComponent<T>();
						singleton.name = "" + typeof(T);
						
						DontDestroyOnLoad(singleton);
					}
				}
				
				return _instance;
			}
		}
	}

	public void OnDestroy() {
		applicationIsQuitting = true;
	}
}
