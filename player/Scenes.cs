// The scenes and prefabs that the Unity player would load, built as objects: each scene makes the
// objects that its manager's public fields name, with the children its script looks up, and fills
// the fields. Art is blank: sprites carry names only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Build gives a manager field this prefab, rather than a new object, when the field's name is
    /// a key here, so field names and prefab names must agree.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// These are filled by MakePrefabs and given as one shared array to each manager that has a
    /// popEffect field.
    /// </summary>
    static GameObject[] pops;

    /// <summary>Where an object goes when it is not a child of the manager itself; the first parent
    /// that the manager has is taken.</summary>
    static readonly Dictionary<string, string[]> parents = new Dictionary<string, string[]>
    {
        ["result_star"] = new[] { "resultPanel" }, ["result_continue"] = new[] { "resultPanel" }, ["result_fail"] = new[] { "resultPanel" },
        ["gameResultTxt"] = new[] { "resultPanel" }, ["winLoseTxt"] = new[] { "resultPanel" }, ["replayBtn"] = new[] { "resultPanel" },
        ["bestTxt"] = new[] { "resultPanel" }, ["curTxt"] = new[] { "resultPanel" }, ["gameOverCoinTxt"] = new[] { "resultPanel" },
        ["continueCostTxt"] = new[] { "result_continue" }, ["continueGauge"] = new[] { "result_continue" },
        ["bestScoreTxt"] = new[] { "result_fail" }, ["getScoreTxt"] = new[] { "result_fail" }, ["replayImg"] = new[] { "replayBtn" },
        ["coinBtn"] = new[] { "shopPanel" }, ["packBtn"] = new[] { "shopPanel" }, ["shopCoinTxt"] = new[] { "shopPanel" },
        ["resultTxt"] = new[] { "shopResultPanel", "resultPanel" }, ["doubleChanceCostTxt"] = new[] { "doubleChanceObj" },
        ["loading"] = new[] { "connectPanel" }, ["info_me1"] = new[] { "connectPanel" }, ["info_you1"] = new[] { "connectPanel" },
        ["info_me3"] = new[] { "resultPanel" }, ["info_you3"] = new[] { "resultPanel" },
        ["callballPriceTxt"] = new[] { "callBallBtn" }, ["callballPriceImg"] = new[] { "callBallBtn" }, ["btns"] = new[] { "spring" },
    };

    /// <summary>
    /// The prefabs are made first, because each Build checks its manager's field names against
    /// them.
    /// </summary>
    public static void Register()
    {
        MakePrefabs();
        Engine.RegisterScene("TITLE", () => Build("TitleManager", typeof(TitleManager)));
        Engine.RegisterScene("STAGE", () => Build("SelectStagePanel", typeof(SelectStagePanel)));
        Engine.RegisterScene("GAME", () => Build("GameManager", typeof(GameManager)));
        // These labels sit under uipanel for a script that looks them up by name; made["uipanel"]
        // throws unless the manager has a uipanel field.
        Engine.RegisterScene("CLASSIC", () => Build("ClassicManager", typeof(ClassicManager), made => Label(made["uipanel"], "stageTxt")));
        Engine.RegisterScene("ONESHOT", () => Build("OneShotManager", typeof(OneShotManager), made =>
        {
            Label(made["uipanel"], "titleTxt");
            Label(made["uipanel"], "titleTxt (1)");
            Label(made["resultPanel"], "curScoreTxt (1)");
        }));
        Engine.RegisterScene("MULTI", () => Build("MultiManager", typeof(MultiManager)));
    }

    // ---- helpers ----

    static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f)
    {
        // The new object goes under parent at local (x, y, 0).
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static UILabel Label(GameObject parent, string name) => Child(parent, name).AddComponent<UILabel>();
    static UISprite Sprite(GameObject parent, string name) => Child(parent, name).AddComponent<UISprite>();

    /// <summary>
    /// A sprite and a BoxCollider make the object tappable; it returns the same object, so calls
    /// can chain, as the buy buttons do.
    /// </summary>
    static GameObject Button(GameObject go)
    {
        go.AddComponent<UISprite>();
        go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>Plain labels and sprites under go, for the script's GetComponentsInChildren indexes.</summary>
    static void Fill(GameObject go, int labels, int sprites)
    {
        // Scripts reach these by position, so the counts matter; the labels are made before the
        // sprites, and that sets their order among the children.
        for (int i = 0; i < labels; i++) Label(go, "label_" + i);
        for (int i = 0; i < sprites; i++) Sprite(go, "sprite_" + i);
    }

    /// <summary>
    /// A named child with a trigger type and a w by h box collider.
    /// </summary>
    static GameObject Trigger(GameObject parent, string name, int type, float x, float y, float w, float h)
    {
        GameObject wall = Child(parent, name, x, y);
        wall.AddComponent<TriggerEnter>().triggerType = type;
        wall.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        return wall;
    }

    // ---- prefabs ----

    static GameObject Prefab(string name, string resourcesPath = null) => prefabs[name] = Engine.Prefab(name, resourcesPath);

    static void MakePrefabs()
    {
        // The ball is tagged BALL and gets a circle collider of radius 12 and a Rigidbody2D.
        GameObject ball = Prefab("ballPrefab");
        ball.tag = "BALL";
        ball.AddComponent<BallScript>();
        ball.AddComponent<UISprite>().spriteName = "ball";
        ball.AddComponent<CircleCollider2D>().radius = 12f;
        ball.AddComponent<Rigidbody2D>();

        Prefab("ObjectPool", "ObjectPool").AddComponent<ObjectPool>().ball = ball;

        SoundSource sound = Prefab("soundSource", "soundSource").AddComponent<SoundSource>();
        // Each public AudioClip field of SoundSource gets a clip named after the field: 22050 mono
        // samples at 44100 Hz, half a second long.
        foreach (FieldInfo f in typeof(SoundSource).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            f.SetValue(sound, AudioClip.Create(f.Name, 22050, 1, 44100, false));

        // The two arrays pair up by index (brick_rect gets -1, brick_tri_1 to brick_tri_4 get -2
        // to -5, brick_item gets -10, brick_obj gets -20), so both must keep the same length and
        // order.
        string[] bricks = { "brick_rect", "brick_tri_1", "brick_tri_2", "brick_tri_3", "brick_tri_4", "brick_item", "brick_obj" };
        int[] triggers = { -1, -2, -3, -4, -5, -10, -20 };
        for (int i = 0; i < bricks.Length; i++) Brick(bricks[i], triggers[i]);

        GameObject add = Prefab("addBallPrefab");
        add.AddComponent<AddBall>();
        add.AddComponent<UISprite>().spriteName = "ball";

        // Eight prefabs, popEffect_0 to popEffect_7, are kept in order in pops.
        pops = Enumerable.Range(0, 8).Select(i =>
        {
            GameObject pop = Prefab("popEffect_" + i);
            pop.AddComponent<UISprite>();
            pop.AddComponent<ClearEffect>();
            return pop;
        }).ToArray();

        GameObject score = Prefab("scoreEff");
        score.AddComponent<scoreEffect>().txt = Label(score, "txt");
        score.AddComponent<ClearEffect>();

        GameObject hpDown = Prefab("hpDownEffect");
        hpDown.AddComponent<UISprite>();
        hpDown.AddComponent<ItemEffect>();

        // The stage button has its image, star and stage label as named children, plus a collider
        // so it can be tapped.
        GameObject stage = Prefab("btnPrefab");
        StageBtn btn = stage.AddComponent<StageBtn>();
        btn.img = Sprite(stage, "img");
        btn.star = Sprite(stage, "star");
        btn.stageTxt = Label(stage, "stageTxt");
        stage.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// Each brick gets a 65 by 65 collider, and its lock image starts hidden; the lazer, bomb and
    /// holl sprites each get their own Animation.
    /// </summary>
    static void Brick(string name, int triggerType)
    {
        GameObject go = Prefab(name);
        BRICK brick = go.AddComponent<BRICK>();
        brick.triggerType = triggerType;
        brick.brickAnim = go.AddComponent<Animation>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(65f, 65f);
        brick.img = Sprite(go, "img");
        brick.lockImg = Sprite(go, "lockImg");
        brick.lockImg.enabled = false;
        brick.lazer = Sprite(go, "lazer");
        brick.bomb = Sprite(go, "bomb");
        brick.holl = Sprite(go, "holl");
        foreach (UISprite effect in new[] { brick.lazer, brick.bomb, brick.holl }) effect.gameObject.AddComponent<Animation>();
        brick.hit = Sprite(go, "hit");
        brick.hpTxt = Label(go, "hpTxt");
    }

    // ---- scenes ----

    /// <summary>The manager's object, named as the code finds it, with an object for each of its
    /// public object fields, then the fields filled.</summary>
    static void Build(string name, Type managerType, Action<Dictionary<string, GameObject>> extra = null)
    {
        var root = new GameObject(name);
        // Only public instance fields of type GameObject or a Component type are made and filled;
        // other fields keep what the manager gives them.
        var fields = managerType.GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(f => f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)).ToList();
        var made = new Dictionary<string, GameObject>();

        // Make is memoized through made, so an object named as a parent by several fields is built
        // only once. Its parent is the first name in the parents table that the manager also has
        // as a field, built first by recursion, and otherwise the root. For example, resultTxt
        // goes under shopResultPanel when both panels are fields, under resultPanel when only that
        // one is, and under the root when neither is.
        GameObject Make(string field)
        {
            if (made.TryGetValue(field, out GameObject go)) return go;
            string parent = parents.TryGetValue(field, out string[] names) ? names.FirstOrDefault(n => fields.Any(f => f.Name == n)) : null;
            go = made[field] = Child(parent == null ? root : Make(parent), field);
            Type type = fields.First(f => f.Name == field).FieldType;
            // A GameObject field gets a bare object; any other field gets a component of its own
            // type, and Decorate then adds more by name.
            if (type != typeof(GameObject)) go.AddComponent(type);
            Decorate(go, field);
            return go;
        }

        // Prefab fields get no new object; they are filled with the shared prefab below.
        foreach (FieldInfo f in fields.Where(f => !prefabs.ContainsKey(f.Name))) Make(f.Name);
        // Extra runs once every field's object exists and before the manager component is added.
        extra?.Invoke(made);

        // The manager goes on last, once every object it names exists. A prefab field gets the
        // prefab itself; any other field gets the made object, or its component of the field's
        // type.
        Component manager = root.AddComponent(managerType);
        foreach (FieldInfo f in fields)
        {
            if (prefabs.TryGetValue(f.Name, out GameObject prefab)) f.SetValue(manager, prefab);
            else f.SetValue(manager, f.FieldType == typeof(GameObject) ? made[f.Name] : made[f.Name].GetComponent(f.FieldType));
        }
        // This is set only on managers with a public popEffect field, and they all share the same
        // array.
        managerType.GetField("popEffect")?.SetValue(manager, pops);
    }

    /// <summary>What an object needs beyond its field's component, by the field's name.</summary>
    static void Decorate(GameObject go, string field)
    {
        // Names that are not listed get nothing beyond their field's component.
        switch (field)
        {
            case "gamePanel":
            case "doubleChanceObj":
            case "itemEffect":
                go.AddComponent<Animation>();
                break;
            case "speedUp":
                go.AddComponent<UISprite>();
                go.AddComponent<Animation>();
                break;
            case "ballPos":
                go.AddComponent<UISprite>();
                break;
            case "remailLine":
                go.AddComponent<UILabel>();
                break;
            case "callBallBtn":
            case "replayBtn":
                Button(go);
                break;
            case "item_hpDown":
            case "item_addBall":
            case "item_powerUp":
            case "undoBtn":
                Button(go);
                Label(go, "itemCountTxt");
                Label(go, "nameTxt");
                Sprite(go, "coinImg");
                break;
            case "framePanel":
                // The top wall (type 1) is 800 by 30 at y 357.5. The side walls (type 2) are 30 by
                // 1000 at x ±372.5 and y -100, so they run from -600 to 400, with inner edges at
                // ±357.5.
                Trigger(go, "wall_top", 1, 0f, 357.5f, 800f, 30f);
                Trigger(go, "wall_left", 2, -372.5f, -100f, 30f, 1000f);
                Trigger(go, "wall_right", 2, 372.5f, -100f, 30f, 1000f);
                break;
            case "coinPanel":
            case "packPanel":
                // The coin panel gets buyBtn_1 to buyBtn_6 and the pack panel buyBtn_7 and
                // buyBtn_8, each with a cost label; both panels start inactive.
                for (int i = field == "coinPanel" ? 1 : 7; i <= (field == "coinPanel" ? 6 : 8); i++)
                    Label(Button(Child(go, "buyBtn_" + i)), "buyBtn_" + i + "_cost");
                go.SetActive(false);
                break;
            case "result_star":
                Label(go, "title");
                // Each of the three stars has its own Animation; the nine plain sprites from Fill
                // come after the title, stars and next button.
                foreach (string name in new[] { "star_1", "star_2", "star_3" }) Sprite(go, name).gameObject.AddComponent<Animation>();
                Button(Child(go, "next"));
                Fill(go, 0, 9);
                break;
            case "result_continue":
                Fill(go, 2, 3);
                break;
            case "result_fail":
                Fill(go, 2, 5);
                break;
            case "btnPanel":
                Fill(go, 4, 3);
                break;
            case "starObj":
                StarObj star = go.GetComponent<StarObj>();
                star.starImg_1 = Sprite(go, "starImg_1");
                star.starImg_2 = Sprite(go, "starImg_2");
                star.starImg_3 = Sprite(go, "starImg_3");
                star.fillGuage = Sprite(go, "fillGuage");
                break;
            case "guide":
                // The guide line gets 20 dot sprites, point_0 to point_19, in order.
                go.GetComponent<GuideLine>().points = Enumerable.Range(0, 20).Select(i => Sprite(go, "point_" + i)).ToArray();
                break;
            case "dailyPanel":
                // DailyReward is added here with a check child and seven day sprites, day_1 to
                // day_7, in that order.
                DailyReward daily = go.AddComponent<DailyReward>();
                daily.check = Child(go, "check");
                daily.objs = Enumerable.Range(1, 7).Select(i => Sprite(go, "day_" + i).gameObject).ToArray();
                break;
            case "info_me1":
            case "info_me2":
            case "info_me3":
            case "info_you1":
            case "info_you2":
            case "info_you3":
                go.AddComponent<UITexture>();
                Label(go, "name");
                Sprite(go, "country");
                // Every info panel gets a texture, a name and a country; only the ones whose name
                // ends in 2 also get a count label.
                if (field.EndsWith("2")) Label(go, "count");
                break;
        }
    }
}
