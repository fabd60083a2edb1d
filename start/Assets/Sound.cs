// Stands in for the game's FMOD Studio bank and its sound profiles made in the editor: every event the start's
// objects point at (BGM, ambience, snapshots, menu, player and enemy sounds) with a GUID, a length and parameters.
using System;
using System.Security.Cryptography;
using System.Text;
using FMODUnity;
using FMODUnity.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using VelvaBex.SerializableDictionary;

namespace Start.Assets
{
    /// <summary>
    /// Builds the sound tables that the start's objects look up by name, all through Event, so each
    /// entry's GUID follows from its path alone.
    /// </summary>
    public static class Sound
    {
        public const string MainMenuBgm = "event:/BGM/MainMenu";

        /// <summary>
        /// Fill turns each name here into a path under its folder, so "Attack" in PlayerSounds
        /// becomes event:/Player/Attack. The same name in two lists, such as "Hit", gives two paths
        /// and two GUIDs.
        /// </summary>
        private static readonly string[] UiSounds = { "OutClick", "OutGameStart", "OutHover", "ShowPopup" };
        private static readonly string[] PlayerSounds =
        {
            "Attack", "Dash", "DieSnapShot", "Hit", "Jump", "JumpDouble", "Land", "Revival", "RunReady",
            "ShurikenDashFail", "ShurikenThrow", "StackHit1", "StackHit2", "StackHit3", "WallJump"
        };
        private static readonly string[] ObjectSounds =
        {
            "ElevatorSteam", "ShurikenBounceSteam", "ShurikenBounceStone", "SteamLoop", "TimerActLoop", "TimerTimeDown", "WindBuffRenewal", "Windmill"
        };
        private static readonly string[] CommonEnemySounds = { "Death", "Hit", "StackHit1", "StackHit2", "StackHit3" };
        private static readonly string[] SwordManSounds = { "Attack", "AttackCombo", "AttackSteam", "AttackVoice", "Chase", "DeadVoice" };

        // An event of the bank; its GUID comes from its path so it stays the same from run to run.
        public static EventReference Event(string path, float length = 1f, params string[] parameters)
        {
            // MD5 gives exactly the 16 bytes the Guid constructor needs, so the same path always
            // gives the same GUID, in any run.
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(path));
            // The length and the parameter names go to the bank together with the path and the
            // GUID.
            return FmodBank.Register(path, new Guid(hash), length, parameters);
        }

        public static BGMProfile BgmProfile()
        {
            return Engine.BuildAsset(() =>
            {
                BGMProfile profile = ScriptableObject.CreateInstance<BGMProfile>();
                // Fill gives every sound effect a length of 0.5 and the one parameter
                // Distance_Volume, but these entries pass a length of 0 and their own parameter
                // names. The MainMenu entry uses the MainMenuBgm path.
                profile.bgmInfo = new SerializableDictionary<string, EventReference>
                {
                    { "MainMenu", Event(MainMenuBgm, 0f, "MainMenu_State") },
                    { "EliteBoss", Event("event:/BGM/EliteBoss", 0f) },
                    { "Reverb", Event("event:/Snapshot/Reverb", 0f, "Reverb_Cave", "Reverb_Sky") },
                    { "Ambient", Event("event:/Ambience/Ambient", 0f, "Ambient_Wind", "Ambient_Rain") },
                    { "DieSnapShot", Event("event:/Snapshot/DieSnapShot", 0f, "Snapshot_Player_Dead") }
                };
                return profile;
            });
        }

        public static SFXSoundProfile SfxProfile()
        {
            return Engine.BuildAsset(() =>
            {
                SFXSoundProfile profile = ScriptableObject.CreateInstance<SFXSoundProfile>();
                // Several steps write into the same table: Object and UI are each filled twice.
                // The order matters only when two steps give the same key, and then the later
                // entry wins.
                Fill(profile.UI, "UI", UiSounds);
                Fill(profile.Player, "Player", PlayerSounds);
                Fill(profile.Object, "Object", ObjectSounds);
                WorldStage.AddSounds(profile);
                Fill(profile.Object, "Object", TutorialStage.ObjectSounds);
                Fill(profile.UI, "UI", TutorialStage.UiSounds);
                Fill(profile.CommonEnemy, "CommonEnemy", CommonEnemySounds);
                Fill(profile.SwordMan, "SwordMan", SwordManSounds);
                EnemyAssets.Sounds(profile);
                BossAssets.FillSounds(profile.EliteBoss);
                Cutscenes.TimelineTable(profile.Timeline);
                return profile;
            });
        }

        internal static void Fill(SerializableDictionary<string, EventReference> table, string folder, string[] names)
        {
            foreach (string name in names)
            {
                // The indexer replaces an entry with the same key instead of throwing, so a
                // repeated name does no harm. With the same folder it also gives the same path and
                // GUID.
                table[name] = Event("event:/" + folder + "/" + name, 0.5f, "Distance_Volume");
            }
        }
    }
}
