// Stands in for SkyLand_05, the enemy stage made in Unity's editor: one long ground with the spawn point at
// x = 0 and a station every 50 units, so that the enemy culling (about 41 units around the camera) keeps only
// the station the player stands at awake. Beside the spawn: a practice dummy with its floating HP bar (x = 6),
// a zone that unlocks the shuriken throw (x = -3) and a buff man (x = -16) shielding a second dummy (x = -11). To the right: a patrolling sword man (x = 50), a
// bow man with a sword man behind it that its alarm calls (x = 100), a gun man (x = 150), a rifle man
// (x = 200). To the left: a spike man (x = -50), a bomb man (x = -100), a sword man that a repeating spawner
// brings back (x = -150), and two waves of sword men behind a spawn trigger (x = -190), a save point (x = -207)
// and a door (x = -212). Each enemy is laid out as its prefab is: the state machine, entity and ray collision
// on the root, on the enemy layer, the sprite and animator on GFX; a negative x scale on the root faces it left.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Enemy;
using Enemy.StateMachine;
using Start.Assets;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Tilemaps;
using UnityEngine.Timeline;
using UnityEngine.StandIn;
using VelvaBex.SerializableDictionary;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    public static class EnemyStage
    {
        public const string DummyId = "SkyLand_05_Dummy";
        public const string BuffManId = "SkyLand_05_BuffMan";
        public const string BuffedId = "SkyLand_05_BuffedDummy";
        public const string PatrolId = "SkyLand_05_SwordMan";
        public const string BowManId = "SkyLand_05_BowMan";
        public const string AllyId = "SkyLand_05_Ally";
        public const string GunManId = "SkyLand_05_GunMan";
        public const string RifleManId = "SkyLand_05_RifleMan";
        public const string SpikeManId = "SkyLand_05_SpikeMan";
        public const string BombManId = "SkyLand_05_BombMan";
        public const string WavesId = "SkyLand_05_Waves";
        public const string RespawnId = "SkyLand_05_Respawned";
        public const string FirstWaveId = "SkyLand_05_FirstWave";
        public const string SecondWaveId = "SkyLand_05_SecondWave";
        public const string WavesDoorId = "SkyLand_05_Door";

        // The states every sword man's Start hooks into, with the alarm response.
        private static readonly EnemyStateType[] SwordManStates =
        {
            EnemyStateType.Idle, EnemyStateType.Check, EnemyStateType.Chase, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm,
            EnemyStateType.Attack, EnemyStateType.AttackPost, EnemyStateType.BackStep, EnemyStateType.LeashBack, EnemyStateType.AlarmAction
        };

        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(SceneList.EnemyPlay, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -230, -3, 230, -1);
            List<EnemyInGameEntity> enemies = new List<EnemyInGameEntity>();
            List<InGameEntity> entities = new List<InGameEntity>();

            EnemyProfile dummyProfile = EnemyAssets.Profile("Dummy", EnemyType.Melee, 5f, EnemyAttackType.Melee);
            dummyProfile.LeashRange = 1;
            EnemyDummy dummy = Enemy<EnemyDummy>(root, DummyId, 6f, dummyProfile, e_EnemyCharacterType.Peaceful, EnemyStateType.Idle, EnemyStateType.Hit);
            HpBar(dummy);
            EnemyDummy buffed = Enemy<EnemyDummy>(root, BuffedId, -11f, dummy.Profile, e_EnemyCharacterType.Peaceful, EnemyStateType.Idle);
            entities.Add(BuffMan(root, -16f, buffed));
            enemies.Add(dummy.Entity);
            enemies.Add(buffed.Entity);

            // A wild sword man that patrols three tiles either side of where it stands.
            EnemySwordMan patrol = Enemy<EnemySwordMan>(root, PatrolId, 50f, SwordManProfile(3f), e_EnemyCharacterType.Wild, SwordManStates);
            Wiring.Set(patrol, "isScout", true);
            Wiring.Set(patrol, "scoutDistance", 3);
            enemies.Add(patrol.Entity);

            enemies.Add(BowMan(root, 100f).Entity);
            enemies.Add(Enemy<EnemySwordMan>(root, AllyId, 108f, SwordManProfile(3f), e_EnemyCharacterType.Neutral, SwordManStates).Entity);
            enemies.Add(GunMan(root, 150f).Entity);
            enemies.Add(RifleMan(root, 200f).Entity);
            enemies.Add(SpikeMan(root, -50f).Entity);
            enemies.Add(BombMan(root, -100f).Entity);
            enemies.Add(Respawner(root, -150f).Entity);
            SpawnManager waves = Waves(root, -200f, enemies);
            MonsterSpawnerTrigger trigger = Stage.Trigger<MonsterSpawnerTrigger>(root, "WavesTrigger", -190f, 1f, 2f, 4f);
            Wiring.Set(trigger, "monsterSpawner", waves);
            // Just left of the spawn point, a zone that unlocks the shuriken throw.
            Trigger unlock = Stage.Trigger<Trigger>(root, "UnlockThrow", -3f, 1f, 1f, 4f);
            unlock.enterEvent = new UnityEngine.Events.UnityEvent();
            unlock.enterEvent.AddListener(CombatStage.Unlock(unlock.gameObject, "CanThrowShuriken").ExecuteAction);
            InteractiveSaveTrigger save = Stage.Trigger<InteractiveSaveTrigger>(root, "SavePoint", -207f, 1f, 1f, 2f);
            Wiring.Set(save, "spawnPoint", Wiring.Make("SaveSpawnPoint", save.transform, 0f, -0.95f).transform);

            Wiring.Set(sequence, "enemyStateMachines", enemies);
            Wiring.Set(sequence, "entities", entities);
            Wiring.Set(sequence, "triggers", new List<Trigger> { trigger, save, unlock });
            Wiring.Set(sequence, "doors", new List<Door> { waves.SpawnderDoors[0] });
            Wiring.Set(sequence, "spawnManagers", new List<SpawnManager> { waves });
        }

        // Two waves of sword men behind the spawn trigger, shown with a stamp each: the first wave's sword man is
        // selected, so that falling to half its health brings the second; clearing both opens the door past them
        // and plays the end cut-scene.
        // Their enemies stay hidden (not spawned) until their wave comes.
        private static SpawnManager Waves(Transform root, float x, List<EnemyInGameEntity> enemies)
        {
            GameObject go = Wiring.Make("Waves", root, x, 0f);
            SpawnManager waves = go.AddComponent<SpawnManager>();
            Wiring.Set(waves, "id", WavesId);
            waves.Stamp = EnemyAssets.Stamp();
            waves.IsOnField = false;
            waves.spawnDatas = new List<SpawnData>();
            foreach ((string id, float health) in new[] { (FirstWaveId, 2f), (SecondWaveId, 1f) })
            {
                GameObject phase = Wiring.Make("Phase" + waves.spawnDatas.Count, go.transform);
                EnemySwordMan swordMan = Enemy<EnemySwordMan>(phase.transform, id, 0f, SwordManProfile(health), e_EnemyCharacterType.Wild, SwordManStates);
                swordMan.IsSpawned = false;
                enemies.Add(swordMan.Entity);
                waves.spawnDatas.Add(new SpawnData
                {
                    Phase = phase, EnemyPrefab = new List<EnemyStateMachine> { swordMan }, SpawnPoint = new List<Vector2> { new Vector2(x, 0f) }
                });
            }
            waves.selectedEnemy = new[] { new SelectedEnemy { enemyStateMachine = waves.spawnDatas[0].EnemyPrefab[0], hpRatio = 0.5f } };
            Door door = WorldStage.Door(root, x - 12f, false);
            door.ID = WavesDoorId;
            waves.SpawnderDoors = new List<Door> { door };
            waves.timeLine = EndScene(go.transform);
            return waves;
        }

        // The cut-scene that the end of the waves plays: an empty timeline on its director, in game mode.
        private static TimelineModulePlayer EndScene(Transform parent)
        {
            GameObject go = Wiring.Make("WavesEnd", parent);
            TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            PlayableDirector director = go.AddComponent<PlayableDirector>();
            director.playOnAwake = false;
            director.playableAsset = timeline;
            TimelineModulePlayer player = go.AddComponent<TimelineModulePlayer>();
            Wiring.Set(player, "id", WavesId + "_End");
            Wiring.Set(player, "playMode", PlayMode.GameMode);
            TimelineInGameBindingData binding = ScriptableObject.CreateInstance<TimelineInGameBindingData>();
            binding.TimelineAsset = timeline;
            Wiring.Set(player, "timelineInGameBindingData", binding);
            return player;
        }

        // A neutral sword man of one health that its RepeatingMonsterSpawner brings back two seconds after each death,
        // faded in from its prefab.
        private static EnemySwordMan Respawner(Transform root, float x)
        {
            EnemySwordMan swordMan = Enemy<EnemySwordMan>(root, RespawnId, x, SwordManProfile(1f), e_EnemyCharacterType.Neutral, SwordManStates);
            RepeatingMonsterSpawner spawner = Wiring.Make("RepeatingMonsterSpawner", root, x, 0f).AddComponent<RepeatingMonsterSpawner>();
            spawner.enemyDataList.Add(new EnemyData { stateMachine = swordMan, respawnPosition = swordMan.transform.position });
            // The prefab table is keyed by the spawner's own (private) enemy type enum, as the inspector shows it.
            IDictionary prefabs = (IDictionary)Wiring.Get(spawner, "enemyPrefabDictionary");
            System.Type types = typeof(RepeatingMonsterSpawner).GetNestedType("EnemyType", BindingFlags.NonPublic);
            prefabs[System.Enum.Parse(types, "SwordMan")] = Engine.BuildAsset(() =>
                Enemy<EnemySwordMan>(null, RespawnId, 0f, swordMan.Profile, e_EnemyCharacterType.Neutral, SwordManStates).gameObject);
            return swordMan;
        }

        // A sword man's profile: attack entries for its single strike and its two-hit combo.
        private static EnemyProfile SwordManProfile(float health)
        {
            return EnemyAssets.Profile("SwordMan", EnemyType.Melee, health, EnemyAttackType.Melee, EnemyAttackType.Melee, EnemyAttackType.Melee);
        }

        // Shoots an arrow when the player is within 8 ahead, strikes when within 3, and raises the alarm first.
        private static EnemyBowMan BowMan(Transform root, float x)
        {
            EnemyProfile profile = EnemyAssets.Profile("BowMan", EnemyType.Range, 2f, EnemyAttackType.Range, EnemyAttackType.Melee);
            profile.AttackRange = new Vector2(16f, 4f);
            profile.RangeCloseDistance = 3f;
            profile.ProjectileName = EnemyAssets.Arrow;
            profile.ProjectileSpeed = 12f;
            EnemyBowMan bowMan = Enemy<EnemyBowMan>(root, BowManId, x, profile, e_EnemyCharacterType.Wild, EnemyStateType.Idle, EnemyStateType.Check,
                EnemyStateType.Chase, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm, EnemyStateType.Attack, EnemyStateType.AttackPost,
                EnemyStateType.AttackCancel, EnemyStateType.RunAway, EnemyStateType.Retarget, EnemyStateType.LeashBack);
            bowMan.transform.localScale = new Vector3(-1f, 1f, 1f);
            Wiring.Set(bowMan, "rotationPart", Rotation(bowMan));
            Wiring.Set(bowMan, "attackPoint", AttackPoint(bowMan).gameObject);
            return bowMan;
        }

        // Lobs a cannon ball at where the player will be; too close, it runs away and aims again.
        private static EnemyGunMan GunMan(Transform root, float x)
        {
            EnemyProfile profile = EnemyAssets.Profile("GunMan", EnemyType.Throw, 2f, EnemyAttackType.Throw);
            profile.AttackRange = new Vector2(20f, 4f);
            profile.RangeCloseDistance = 4f;
            profile.ProjectileName = EnemyAssets.CannonBall;
            profile.ThrowGravity = 1f;
            profile.ThrowHeight = 3f;
            profile.RunAwayWeight = 100f;
            profile.RunAwayDistance = 6;
            EnemyGunMan gunMan = Enemy<EnemyGunMan>(root, GunManId, x, profile, e_EnemyCharacterType.Wild, EnemyStateType.Idle, EnemyStateType.Check,
                EnemyStateType.Chase, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm, EnemyStateType.Attack, EnemyStateType.AttackPost,
                EnemyStateType.RunAway, EnemyStateType.AlarmAction, EnemyStateType.LeashBack);
            gunMan.transform.localScale = new Vector3(-1f, 1f, 1f);
            Wiring.Set(gunMan, "rotationPart", Rotation(gunMan));
            Wiring.Set(gunMan, "attackPointObject", AttackPoint(gunMan).gameObject);
            return gunMan;
        }

        // Reloads, aims a blinking laser and fires a ray; too close, it runs away; dead, it fades out.
        private static EnemyRifleMan RifleMan(Transform root, float x)
        {
            EnemyProfile profile = EnemyAssets.Profile("RifleMan", EnemyType.Rifle, 2f, EnemyAttackType.Ray, EnemyAttackType.Melee);
            profile.AttackRange = new Vector2(20f, 4f);
            profile.RangeCloseDistance = 3f;
            profile.DisappearDelayTime = 0.5f;
            profile.AttackInfoList[0].AttackCheckInfo.AttackConfirmTime = 0.5f;
            EnemyRifleMan rifleMan = Enemy<EnemyRifleMan>(root, RifleManId, x, profile, e_EnemyCharacterType.Wild, EnemyStateType.Idle,
                EnemyStateType.Check, EnemyStateType.Chase, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm, EnemyStateType.Attack,
                EnemyStateType.AttackPost, EnemyStateType.RunAway, EnemyStateType.LeashBack);
            rifleMan.transform.localScale = new Vector3(-1f, 1f, 1f);
            Transform point = AttackPoint(rifleMan);
            rifleMan.rotationPart = Rotation(rifleMan);
            Wiring.Set(rifleMan, "AttackPointObject", point.gameObject);
            LineRenderer laser = Wiring.Make("Laser", point).AddComponent<LineRenderer>();
            laser.enabled = false;
            Wiring.Set(rifleMan, "LineRenderer", laser);
            GameObject range = Wiring.Make("RangeLine", point);
            range.SetActive(false);
            Wiring.Set(rifleMan, "AttackRangeLineRenderer", range.AddComponent<LineRenderer>());
            return rifleMan;
        }

        // Charges four units with its drill, which breaks the shurikens in front of it.
        private static EnemySpikeMan SpikeMan(Transform root, float x)
        {
            EnemyProfile profile = EnemyAssets.Profile("SpikeMan", EnemyType.Melee, 4f, EnemyAttackType.Melee);
            profile.AttackRange = new Vector2(8f, 2f);
            profile.AttackInfoList[0].AttackMovementInfo = EnemyAssets.Move(4f, 0.4f);
            profile.ShurikenBlockingRange = new Vector2(2f, 2f);
            profile.ShurikenBlockingPoint = new Vector2(1f, 0f);
            return Enemy<EnemySpikeMan>(root, SpikeManId, x, profile, e_EnemyCharacterType.Wild, EnemyStateType.Idle, EnemyStateType.Check,
                EnemyStateType.Chase, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm, EnemyStateType.Attack, EnemyStateType.AttackPost,
                EnemyStateType.BackStep, EnemyStateType.LeashBack);
        }

        // Chases the player; in range it arms for a second and explodes over three units around it.
        private static EnemyBombMan BombMan(Transform root, float x)
        {
            EnemyProfile profile = EnemyAssets.Profile("BombMan", EnemyType.Melee, 1f, EnemyAttackType.Melee);
            profile.AttackInfoList[0].AttackCheckInfo.AttackConfirmTime = 1f;
            profile.AttackInfoList[0].AttackCheckInfo.AttackRange = new Vector2(3f, 3f);
            return Enemy<EnemyBombMan>(root, BombManId, x, profile, e_EnemyCharacterType.Wild, EnemyStateType.Idle, EnemyStateType.Check,
                EnemyStateType.Chase, EnemyStateType.AttackConfirm, EnemyStateType.Attack, EnemyStateType.LeashBack);
        }

        // The buff man: shields the listed enemy (invincible, no shuriken hits) with a line drawn to it, until it
        // dies.
        private static EnemyInGameBuffMan BuffMan(Transform root, float x, EnemyStateMachine buffed)
        {
            GameObject go = Wiring.Make("BuffMan", root, x, 0.05f, GameLayer.Enemy);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.8f, 1.8f);
            box.offset = new Vector2(0f, 0.9f);
            EnemyInGameBuffMan buffMan = go.AddComponent<EnemyInGameBuffMan>();
            Wiring.Set(buffMan, "id", BuffManId);
            Wiring.Set(buffMan, "buffManProfile", EnemyAssets.Profile("BuffMan", EnemyType.Melee, 1f));
            Wiring.Set(buffMan, "enemies", new List<EnemyStateMachine> { buffed });
            Wiring.Set(buffMan, "lineRendererRef", EnemyAssets.BuffLine());
            Wiring.Set(buffMan, "shieldEffect", EnemyAssets.Sprite("Shield"));
            Wiring.Set(buffMan, "shieldEffectSizeOffset", new List<float> { 1f, 1.5f, 2f });
            GameObject gfx = Wiring.Make("GFX", go.transform, 0f, 0f, GameLayer.Enemy);
            SpriteRenderer sprite = gfx.AddComponent<SpriteRenderer>();
            sprite.sprite = Profiles.Blank();
            Animator animator = gfx.AddComponent<Animator>();
            animator.runtimeAnimatorController = EnemyAssets.BuffManController();
            Wiring.Set(buffMan, "animator", animator);
            Wiring.Set(buffMan, "spriteRenderers", new List<SpriteRenderer> { sprite });
            return buffMan;
        }

        // The floating HP bar over an enemy (under a UI object, so that the enemy is its grandparent): three fill
        // sprites and a background, the fill cut by a SpriteCutter; wired to the entity's hits and death as the
        // inspector's UnityEvents are.
        private static EnemyUIBar HpBar(EnemyStateMachine enemy)
        {
            GameObject ui = Wiring.Make("UI", enemy.transform, 0f, 2.3f);
            GameObject go = Wiring.Make("HpBar", ui.transform);
            EnemyUIBar bar = go.AddComponent<EnemyUIBar>();
            SpriteRenderer fill = go.AddComponent<SpriteRenderer>();
            fill.sprite = Profiles.Blank();
            SpriteRenderer[] fills = { fill, Wiring.Make("Fill1", go.transform).AddComponent<SpriteRenderer>(), Wiring.Make("Fill2", go.transform).AddComponent<SpriteRenderer>() };
            SpriteCutter cutter = go.AddComponent<SpriteCutter>();
            cutter.spriteRenderer = fill;
            cutter.cutOutPrefab = EnemyAssets.CutOut();
            cutter.slopeAmount = 2f;
            cutter.effectSlopeAmount = 1f;
            Wiring.Set(bar, "fillRenderers", fills);
            Wiring.Set(bar, "backgroundRenderer", Wiring.Make("Background", go.transform).AddComponent<SpriteRenderer>());
            Wiring.Set(bar, "spriteCutter", cutter);
            Wiring.Set(bar, "ActiveTime", 2f);
            enemy.Entity.onDamaged.AddListener(d => bar.OnDamaged(enemy.Entity.HealthRatio, d));
            enemy.Entity.onDead.AddListener(bar.OnDead);
            return bar;
        }

        // The aiming parts of a ranged enemy: the holder that turns with its aim and the one that does not.
        private static RotationPart Rotation(EnemyStateMachine enemy)
        {
            RotationPart part = new RotationPart();
            part.NonRotationHolder = Wiring.Make("NonRotationHolder", enemy.GFXObject.transform);
            part.RotationHolder = Wiring.Make("RotationHolder", enemy.GFXObject.transform);
            part.RotationHolder.SetActive(false);
            return part;
        }

        // Where a ranged enemy's shots leave from: ahead of its body at chest height.
        private static Transform AttackPoint(EnemyStateMachine enemy)
        {
            return Wiring.Make("AttackPoint", enemy.GFXObject.transform, 0.7f, 1.2f).transform;
        }

        // A common enemy of type T, just above the ground, with a controller of its own name.
        private static T Enemy<T>(Transform parent, string id, float x, EnemyProfile profile, e_EnemyCharacterType character,
            params EnemyStateType[] states) where T : EnemyStateMachine
        {
            return Stage.Enemy<T>(parent, id, x, 0.05f, EnemyAssets.Controller(typeof(T).Name.Replace("Enemy", "")), profile, character, states);
        }
    }
}
