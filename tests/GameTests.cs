/*
 * Drives the game with Play commands, such as key presses, mouse moves, waits and single frames,
 * and then checks the state of the player, enemies, arrows and smoke screens, plus the text they
 * log. xUnit builds a new instance for each test, so the constructor restarts the game, leaves the
 * menu and finds the single player and the two enemies before every test. WaitUntil advances time
 * one 1/60 s frame at a time until a condition holds or a time limit runs out. ShootAt converts an
 * enemy's world position into mouse coordinates. Field reads private fields of components by
 * reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine's stand-in is one static scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The features of the game, played in the example's level through the frame loop, as a player presses
/// keys.
/// </summary>
public class GameTests
{
    readonly PlayerCombatDynamic player;
    readonly Enemy enemyA, enemyB;
    /// <summary>
    /// Collects everything written to the console, so tests can search it for "Attack", "Exception"
    /// or gizmo calls.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // The output is redirected before the game starts, so even the first frames' output lands
        // in the log.
        Console.SetOut(log);
        Play.Start();
        Play.Do("play");
        // Single throws unless the level holds exactly one player, which fails the test early.
        player = Object.FindObjectsOfType<PlayerCombatDynamic>().Single();
        (enemyA, enemyB) = (Object.FindObjectsOfType<Enemy>()[0], Object.FindObjectsOfType<Enemy>()[1]);
    }

    Vector2 PlayerAt => player.transform.position;

    static void Do(params string[] lines) => Array.ForEach(lines, line => Play.Do(line));

    /// <summary>
    /// Only non-public instance fields are searched; a wrong name makes GetField return null, and
    /// GetValue then throws.
    /// </summary>
    static object Field(Component component, string name) =>
        component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component);

    // Puts the mouse over the enemy, lets the weapon turn to it and clicks, each frame, as a player
    // would, until the condition holds.
    static void ShootAt(Enemy enemy, Func<bool> condition) => WaitUntil(() =>
    {
        Vector3 point = enemy.transform.position;
        // Maps world units to screen pixels at 600/16 = 37.5 per unit around (400, 300); world x =
        // -8 gives pixel 100. The bare press runs a frame so the weapon can turn before the click.
        Do($"mouse {400 + point.x * 600 / 16} {300 + point.y * 600 / 16}", "press", "press Mouse0");
        return condition();
    });

    static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

    // Runs frames until the condition holds, for some seconds at the most.
    static void WaitUntil(Func<bool> condition, float seconds = 10)
    {
        // Each step adds 1/60 s, so the default 10 seconds allows at most 600 frames.
        for (float waited = 0; !condition() && waited < seconds; waited += 1 / 60f)
        {
            Play.Do("press");
        }
        // The condition is checked once more, so a timeout fails here rather than silently.
        Assert.True(condition());
    }

    // Waits until enemy A is in the sword's reach, between its attacks and with the player free to swing.
    void WaitForEnemyAInReach() => WaitUntil(() =>
        Vector2.Distance(enemyA.transform.position, PlayerAt) < 1.3f && !(bool)Field(enemyA.GetComponent<EnemyAI>(), "isAttacking") && !player.isKnocked);

    [Fact]
    public void PlayOnTheMenuLoadsTheLevel()
    {
        // The constructor has already left the menu, so the game restarts to test the menu itself.
        Play.Start();
        Assert.EndsWith("menu", Play.Do("wait 0.1"));
        Play.Do("play");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Player"));
    }

    [Fact]
    public void MovesAlongTheAxesAndNoFasterDiagonally()
    {
        Do("press W 0.5");
        // Half a second of W covers 1.75 units, which is 3.5 units per second.
        Assert.Equal(1.75f, PlayerAt.y, 0.1f);
        Do("press A W 0.5");
        // Holding A and W together covers the same 1.75, and equal x and y offsets mean a 45°
        // path.
        Assert.Equal(1.75f, Vector2.Distance(PlayerAt, new Vector2(0, 1.75f)), 0.1f);
        Assert.Equal(PlayerAt.y - 1.75f, -PlayerAt.x, 0.1f);
    }

    [Fact]
    public void DashesFartherThanAWalkButNotAgainInItsCooldown()
    {
        Do("press W Space 0.3");
        float dashed = PlayerAt.y;
        Do("press W Space 0.3");
        // A plain walk of 0.3 s would reach about 1.05, so anything beyond 1.8 shows the dash.
        Assert.True(dashed > 1.8f, "dashed " + dashed);
        // The second dash comes inside the cooldown, so it gains only the walking 1.05.
        Assert.Equal(1.05f, PlayerAt.y - dashed, 0.1f);
    }

    [Fact]
    public void NumberKeysSwitchWeapons()
    {
        Do("press Alpha2");
        Assert.True(player.isRanged && !player.isMelee && player.weaponRanged.activeSelf && !player.weaponMelee.activeSelf);
        Do("press Alpha1");
        Assert.True(player.isMelee && !player.isRanged && player.weaponMelee.activeSelf && !player.weaponRanged.activeSelf);
    }

    [Fact]
    public void WeaponAimsAtTheMouseAndFlipsToTheLeft()
    {
        WeaponParent weapon = player.GetComponentInChildren<WeaponParent>();
        // Pixel 100 is left of the 400 center, so the weapon should point along -x with its sprite
        // flipped.
        Do("mouse 100 300", "press");
        Assert.True(weapon.transform.right.x < -0.99f && weapon.childSprite.flipY);
        Do("mouse 700 400", "press");
        Assert.True(weapon.transform.right.x > 0.9f && weapon.transform.right.y > 0.2f && !weapon.childSprite.flipY);
    }

    [Fact]
    public void SwordHurtsAndKnocksBackAnEnemyInReachOncePerHalfSecond()
    {
        // The mouse is placed before waiting, so the swing faces enemy A, which is on the left.
        Do("mouse 100 300");
        WaitForEnemyAInReach();
        Do("press Mouse0");
        Assert.Equal(player.lungeDistance, player.moveSpeed);
        // Health starts at 10, so one sword hit takes 1.
        Assert.Equal(9, enemyA.currentHealth);
        Assert.True(Dot(enemyA.rb2d.velocity, ((Vector2)enemyA.transform.position - PlayerAt).normalized) > 3);
        // This click falls within half a second of the first, so it must not hurt again.
        Do("press Mouse0");
        Assert.Equal(9, enemyA.currentHealth);
    }

    [Fact]
    public void SwordSparesAnEnemyOnAnotherLayer()
    {
        // E moves the targeted layer off enemy A's, so the swing must leave its health at 10.
        Do("mouse 100 300", "press E");
        WaitForEnemyAInReach();
        Do("press Mouse0");
        Assert.Equal(10, enemyA.currentHealth);
    }

    [Fact]
    public void ArrowHurtsTheFirstEnemyItEntersAndIsDestroyedThereOrOnAWall()
    {
        Do("mouse 100 300", "press Alpha2", "press Mouse0");
        Assert.Single(Object.FindObjectsOfType<CorvoArrow>());
        WaitUntil(() => enemyA.currentHealth < 10);
        // One arrow takes 5 of 10 health and pushes the enemy left at more than 5 units per
        // second.
        Assert.Equal(5, enemyA.currentHealth);
        Assert.True(enemyA.rb2d.velocity.x < -5);
        Do("press");
        Assert.Empty(Object.FindObjectsOfType<CorvoArrow>());
        // Aiming right sends the arrow toward enemy B; enemy B keeping full health shows a wall
        // took the arrow.
        Do("mouse 700 300", "press", "press Mouse0");
        WaitUntil(() => Object.FindObjectsOfType<CorvoArrow>().Length == 0, 3);
        Assert.Equal(10, enemyB.currentHealth);
    }

    [Fact]
    public void ArrowPassesAnEnemyOnAnotherLayerAndHurtsOneOnTheChosenLayer()
    {
        Do("mouse 100 300", "press Alpha2", "press E", "press Mouse0");
        CorvoArrow arrow = Object.FindObjectsOfType<CorvoArrow>().Single();
        // The arrow has flown past enemy A without harming it while the layer differed.
        WaitUntil(() => arrow.transform.position.x < enemyA.transform.position.x - 0.5f);
        Assert.Equal(10, enemyA.currentHealth);
        Do("press Q");
        ShootAt(enemyA, () => enemyA.currentHealth < 10);
        Assert.Equal(5, enemyA.currentHealth);
    }

    [Fact]
    public void CombatLayerCyclesForwardOnEAndBackOnQ()
    {
        // Each tuple is key, starting mask, expected mask. C wraps to A forward, A wraps to C
        // backward, and a non-combat mask goes to Combat A either way.
        var cases = new[] { ("E", "Combat A", "Combat B"), ("E", "Combat B", "Combat C"), ("E", "Combat C", "Combat A"),
            ("Q", "Combat A", "Combat C"), ("Q", "Combat C", "Combat B"), ("Q", "Combat B", "Combat A"), ("E", "Player", "Combat A"), ("Q", "Player", "Combat A") };
        foreach (var (key, from, to) in cases)
        {
            player.enemyLayers = LayerMask.GetMask(from);
            Do("press " + key);
            Assert.Equal(LayerMask.GetMask(to), player.enemyLayers.value);
        }
    }

    [Fact]
    public void SmokeBombHidesThePlayerInsideItUntilItsFuseAndWaitsForItsCooldown()
    {
        Do("press R", "wait 0.1");
        Assert.False(player.isVisible);
        Assert.Equal(player.lungeDistanceSmokeBomb, player.moveSpeed);
        // The second R falls within the cooldown, so only one smoke screen may exist.
        Do("wait 1", "press R", "wait 0.1");
        Assert.Single(Object.FindObjectsOfType<SmokeScreen>());
        // Walking 1.75 units out of the smoke shows the player; walking back hides them.
        Do("press W 0.5", "wait 0.1");
        Assert.True(player.isVisible);
        Do("press S 0.5", "wait 0.1");
        Assert.False(player.isVisible);
        // Standing only in a second bomb, the player stays hidden when the first one goes.
        Do("wait 9", "press W 0.5", "press R", "wait 0.1");
        Assert.Equal(2, Object.FindObjectsOfType<SmokeScreen>().Length);
        // Every frame until the first bomb expires, the player must stay hidden inside the second.
        WaitUntil(() =>
        {
            Assert.False(player.isVisible);
            return Object.FindObjectsOfType<SmokeScreen>().Length == 1;
        });
        Do("wait 20");
        Assert.Empty(Object.FindObjectsOfType<SmokeScreen>());
        Assert.True(player.isVisible);
    }

    [Fact]
    public void EnemyHitsKnockThePlayerAwayUntilItDies()
    {
        WaitUntil(() => player.isKnocked);
        // The nearer enemy is taken as the one that landed the hit.
        Enemy hitter = new[] { enemyA, enemyB }.OrderBy(e => Vector2.Distance(e.transform.position, PlayerAt)).First();
        // One enemy hit takes 2 of the player's 10 health.
        Assert.Equal(8, player.currentHealth);
        Assert.True(Dot(player.rb2d.velocity, PlayerAt - (Vector2)hitter.transform.position) > 0);
        // Disabling the player component marks death; this may take up to 30 s of hits.
        WaitUntil(() => !player.enabled, 30);
        Assert.True(player.currentHealth <= 0);
    }

    [Fact]
    public void KilledEnemyStopsItsAI()
    {
        Do("press Alpha2");
        ShootAt(enemyA, () => enemyA.currentHealth <= 0);
        Do("wait 0.1");
        Assert.False(enemyA.enabled || enemyA.GetComponent<EnemyAI>().enabled);
        Vector2 at = enemyA.transform.position;
        Do("wait 3");
        // Less than a unit of drift over 3 s shows the dead enemy no longer chases.
        Assert.True(Vector2.Distance(at, enemyA.transform.position) < 1);
    }

    [Fact]
    public void EnemyWalksAroundTheWallToThePlayer()
    {
        WaitUntil(() =>
        {
            Vector2 at = enemyB.transform.position;
            // Fails if enemy B ever stands in the wall's band around x = 3.5 with |y| < 2.
            Assert.False(Math.Abs(at.x - 3.5f) < 0.25f && Math.Abs(at.y) < 2, "in the wall at " + at);
            return Vector2.Distance(at, PlayerAt) < 2;
        });
    }

    [Fact]
    public void EnemyAsksForNoPathWhileThePlayerIsHidden()
    {
        EnemyAI ai = enemyA.GetComponent<EnemyAI>();
        Do("press R", "wait 0.1");
        object path = Field(ai, "path");
        // An enemy that starts while the player hides chases the player again once it shows.
        EnemyAI late = Object.Instantiate(enemyA.gameObject, new Vector3(-7, 3, 0), enemyA.transform.rotation).GetComponent<EnemyAI>();
        Do("wait 2");
        // Same reference: no new path was assigned while the player was hidden.
        Assert.Same(path, Field(ai, "path"));
        object latePath = Field(late, "path");
        Do("press W 0.5", "wait 0.6");
        // Once the player is visible again, both enemies, including the one spawned during hiding,
        // have fresh paths.
        Assert.NotSame(path, Field(ai, "path"));
        Assert.NotSame(latePath, Field(late, "path"));
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void EnemiesLungeLongAndCloseOnlyInRange()
    {
        Do("wait 1");
        Assert.DoesNotContain("Attack", log.ToString());
        WaitUntil(() => log.ToString().Contains("Attack Long Enum") && log.ToString().Contains("Attack Close Enum"));
        Assert.True(player.currentHealth < 10);
    }

    [Fact]
    public void EnemyBehindTheWallDoesNotLunge()
    {
        // Player and enemy sit on opposite sides of the wall at x = 3.5, close enough to attack if
        // no wall stood between them.
        player.transform.position = new Vector3(2.5f, 0, 0);
        enemyB.transform.position = new Vector3(4.4f, 0, 0);
        Do("wait 0.3");
        Assert.DoesNotContain("Attack", log.ToString());
    }

    [Fact]
    public void EnemyHitBoxFacesThePlayerButNotDuringAnAttack()
    {
        EnemyHitParent hitBox = enemyA.GetComponentInChildren<EnemyHitParent>();
        Do("wait 0.5");
        Vector2 toPlayer = (PlayerAt - (Vector2)hitBox.transform.position).normalized;
        Assert.True(Dot(hitBox.transform.right, toPlayer) > 0.999f);
        // The lock shows an attack is under way; the hit box's direction is captured then.
        WaitUntil(() => !hitBox.unLockRotater);
        Vector2 facing = hitBox.transform.right;
        Do("press W 0.15");
        Assert.False(hitBox.unLockRotater);
        // The player moves during the attack, yet the locked hit box keeps its direction.
        Assert.Equal(facing, (Vector2)hitBox.transform.right);
    }

    [Fact]
    public void StateMachineTellsWhileASwingPlays()
    {
        StateMachine state = player.GetComponent<StateMachine>();
        Do("press Mouse0");
        Assert.True(state.isAttacking);
        Do("wait 0.4");
        Assert.False(state.isAttacking);
    }

    [Fact]
    public void ClickDuringADashMakesNoSwing()
    {
        Do("press W Space", "press Mouse0");
        Assert.True(player.isDashing);
        // A click during a dash schedules no attack, so nextAttackTime keeps its starting 0.
        Assert.Equal(0, player.nextAttackTime);
    }

    [Fact]
    public void NAndMShowAndHideTheEnemiesGizmos()
    {
        Do("press N", "gizmos");
        // Expects one blue wire sphere per enemy after N.
        Assert.Equal(2, log.ToString().Split('\n').Count(line => line.Contains("DrawWireSphere") && line.Contains("RGBA(0, 0, 1, 1)")));
        // The log is cleared so the M check sees only gizmos drawn after M.
        log.GetStringBuilder().Clear();
        Do("press M", "gizmos");
        Assert.DoesNotContain("RGBA(0, 0, 1, 1)", log.ToString());
    }
}
