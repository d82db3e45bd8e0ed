/*
 * Builds the two scenes of the build list in code: Register puts a builder for each into
 * SceneManager.scenesInBuild, index 0 making the menu object and keeping it in menu, index 1
 * running BuildLevel. BuildLevel lays out a camera, the player with sword and bow, arrow and
 * smoke-bomb prefabs, two enemies and a wall, with Body, Child and Weapon for the repeated parts.
 * Add puts a component on an object and sets its fields by name through reflection, so each name
 * given must match a field the script declares.
 */
using System.Reflection;
using Pathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes of the build list, built as Unity's loader would build them from their files: the menu
/// (index 0) and the level (index 1).
/// </summary>
public static class Scenes
{
    // The object that the menu's Play button calls.
    public static MainMenu_Start menu;

    public static void Register()
    {
        // Clearing first keeps the menu at index 0 and the level at 1 if Register runs again.
        SceneManager.scenesInBuild.Clear();
        // menu is set only when this builder runs, so it stays null until the menu scene is
        // loaded, and each reload points it at the new object.
        SceneManager.scenesInBuild.Add(() => menu = new GameObject("Menu").AddComponent<MainMenu_Start>());
        SceneManager.scenesInBuild.Add(BuildLevel);
    }

    static void BuildLevel()
    {
        // The MainCamera tag is how Camera.main finds this camera.
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        // On the camera's 800 by 600 pixel screen, size 8 gives 16/600 ≈ 0.027 units a pixel, so
        // the view spans about 21.3 by 16 units around the origin; mouse (800, 300) maps to x ≈
        // 10.67.
        camera.AddComponent<Camera>().orthographicSize = 8f;
        camera.transform.position = new Vector3(0, 0, -10);

        // The Player tag is set on its own, since Body sets only the layer.
        Rigidbody2D player = Body("Player", "Player", new Vector2(0, 0), 1f, 2f);
        player.gameObject.tag = "Player";
        Animator playerAnimator = player.gameObject.AddComponent<Animator>();
        GameObject weaponParent = Child("WeaponParent", player.gameObject, new Vector3(0, 0, 0));
        weaponParent.AddComponent<WeaponParent>();
        GameObject sword = Child("Sword", weaponParent, new Vector3(0.4f, 0, 0));
        // The attack point ends 0.7 units ahead of the player's center while nothing is turned
        // (0.4 + 0.3).
        Child("AttackPoint", sword, new Vector3(0.3f, 0, 0));
        // Sword and bow sit at the same spot, and only the sword is active at start.
        GameObject bow = Child("Bow", weaponParent, new Vector3(0.4f, 0, 0));
        bow.SetActive(false);

        // The prefabs stay out of the scene.
        GameObject arrow = new GameObject("Arrow", false);
        Rigidbody2D arrowBody = arrow.AddComponent<Rigidbody2D>();
        CircleCollider2D arrowCollider = arrow.AddComponent<CircleCollider2D>();
        arrowCollider.radius = 0.1f;
        arrowCollider.isTrigger = true;
        // rb2d points at the prefab's own body; Instantiate redirects such fields to the copy, so
        // each arrow moves its own Rigidbody2D.
        Add<CorvoArrow>(arrow, ("rb2d", arrowBody));
        GameObject smokeBomb = new GameObject("Smoke Bomb", false);
        smokeBomb.AddComponent<SmokeScreen>();

        // The LayerMask cast is needed because FieldInfo.SetValue applies no implicit conversion,
        // so a boxed int in a LayerMask field would throw ArgumentException. Only Combat A is
        // targeted, so of the two enemies only Enemy A starts on the player's target layer.
        Add<PlayerCombatDynamic>(player.gameObject, ("animator", playerAnimator), ("rb2d", player), ("weaponMelee", sword), ("weaponRanged", bow),
            ("bulletPrefab", arrow), ("smokeBombPrefab", smokeBomb), ("enemyLayers", (LayerMask)LayerMask.GetMask("Combat A")),
            ("force", 500f), ("lungeDistance", 1f), ("smokeTime", 0.5f));
        Add<StateMachine>(player.gameObject, ("animatorMelee", Weapon(sword)), ("animatorRanged", Weapon(bow)));

        Enemy("Enemy A", "Combat A", new Vector2(-7, 0));
        // Enemy B stands at x = 7, behind the wall, which spans x 3.25 to 3.75 and y -2 to 2.
        Enemy("Enemy B", "Combat B", new Vector2(7, 0));

        // Colliders is the layer the enemies' Seekers treat as an obstacle, so their paths go
        // around the wall.
        GameObject wall = new GameObject("Wall") { tag = "Colliders", layer = LayerMask.NameToLayer("Colliders") };
        wall.transform.position = new Vector3(3.5f, 0, 0);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 4);
    }

    static void Enemy(string name, string layer, Vector2 position)
    {
        Rigidbody2D enemy = Body(name, layer, position, 50f, 10f);
        // The Animator sits on the Graphics child, and Enemy's animator field gets that one.
        Animator graphics = Child("Graphics", enemy.gameObject, new Vector3(0, 0, 0)).AddComponent<Animator>();
        GameObject hitParent = Child("EnemyHitParent", enemy.gameObject, new Vector3(0, 0, 0));
        hitParent.AddComponent<EnemyHitParent>();
        Child("AttackPoint", hitParent, new Vector3(0.4f, 0, 0));
        Add<Seeker>(enemy.gameObject, ("obstacleLayers", (LayerMask)LayerMask.GetMask("Colliders")));
        Add<EnemyAI>(enemy.gameObject, ("speed", 50000f), ("nextWaypointDistance", 0.5f), ("hitboxSize", 0.4f),
            ("attackForce", 700f), ("attackRange", 2f), ("attackTime", 0.5f), ("attackCoolDown", 2f), ("e_KnockTime", 0.5f),
            ("attackForceClose", 200f), ("attackRangeClose", 0.8f));
        Add<Enemy>(enemy.gameObject, ("animator", graphics), ("rb2d", enemy));
    }

    static Rigidbody2D Body(string name, string layer, Vector2 position, float mass, float drag)
    {
        GameObject body = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        body.transform.position = position;
        body.AddComponent<CircleCollider2D>().radius = 0.3f;
        Rigidbody2D rigidbody = body.AddComponent<Rigidbody2D>();
        rigidbody.mass = mass;
        rigidbody.drag = drag;
        return rigidbody;
    }

    static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        // Parenting also takes the child off the scene roots; the local position is set after it,
        // so it is measured from the parent.
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    // A weapon's Animator plays Corvo_Attack for a short clip on Fire.
    static Animator Weapon(GameObject weapon)
    {
        weapon.AddComponent<SpriteRenderer>();
        Animator animator = weapon.AddComponent<Animator>();
        animator.Map("Fire", "Corvo_Attack", 0.3f);
        return animator;
    }

    // Sets fields by name, private [SerializeField] ones too, as Unity's loader does.
    static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component, new()
    {
        T component = gameObject.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            // GetField gives null for a name T does not have, and SetValue then throws
            // NullReferenceException; private fields are found only when declared on T itself, not
            // on a base class.
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }
}
