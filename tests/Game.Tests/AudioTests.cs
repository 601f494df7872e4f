using System.Linq;
using ElmeNex.Core.Utils;
using Fabric;
using ObnoNex.AppManager;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>MasterSoundManager, the Fabric sound manager and the mixer manager.</summary>
    public class AudioTests : LevelTest
    {
        private static bool Posted(string name, EventAction action)
        {
            return EventManager.PostedEvents.Any(e => e.eventName == name && e.action == action);
        }

        private static bool PostedMusic(string state, EventAction action)
        {
            // All music is posted under the single event name Music with the track as its
            // parameter; the as-cast gives null for a non-string parameter, so such an event never
            // matches.
            return EventManager.PostedEvents.Any(e => e.eventName == "Music" && e.action == action && e.parameter as string == state);
        }

        [Fact]
        public void ALevelPlaysItsMusicAndTileSoundsThePauseSwitchesTheMixerAndLeavingStopsTheMusic()
        {
            // A seed whose first move's match cascades once.
            UnityEngine.Random.InitState(6);
            EnterLevel(1);
            Assert.True(PostedMusic("Jakku_Board_Music_1", EventAction.SetSwitch));
            // The configuration's audio assets are loaded: the music plays through a source into the music channel.
            AudioMixerManager mixer = Singleton<MasterSoundManager>.Instance.audioMixerManager;
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "Jakku_Board_Music_1"
                && s.outputAudioMixerGroup == mixer.musicChannel.audioMixerGroup);
            var swap = FindSwap().Value;
            Swipe(swap.row, swap.col, swap.dir);
            Assert.True(Posted("Board_Switch_Forward", EventAction.PlaySound));
            Assert.True(Posted("Board_TileBounced", EventAction.PlaySound));
            // The move's match cascades once: the board's library plays its first combo sound.
            Assert.True(Posted("Board_Combo_1", EventAction.PlaySound));
            // Before the pause the mixer must not be in the pause snapshot; if CurrentSnapshot is
            // null, the null-conditional compares null instead.
            Assert.NotEqual(mixer.pauseSnapshotName, mixer.audioMixer.CurrentSnapshot?.name);

            Device.Tap("PauseButton");
            EngineHost.RunSeconds(1f);
            Assert.Equal(AudioMixerManager.SnapshotType.Pause, mixer.GetCurrentSnapshot());
            Assert.Equal(mixer.pauseSnapshotName, mixer.audioMixer.CurrentSnapshot.name);
            Device.Tap("continueButton");
            EngineHost.RunSeconds(1f);
            Assert.Equal(mixer.defaultSnapshotName, mixer.audioMixer.CurrentSnapshot.name);

            // The stop is checked as absent before the scene change, so the later check proves
            // that loading the empty scene sent it.
            Assert.False(PostedMusic("Jakku_Board_Music_1", EventAction.StopSound));
            SceneManager.LoadScene(DordaTo.GAME_EMPTY);
            EngineHost.RunSeconds(1f);
            Assert.True(PostedMusic("Jakku_Board_Music_1", EventAction.StopSound));
        }

        [Fact]
        public void MutesAreKeptAcrossStarts()
        {
            Boot();
            MasterSoundManager sound = Singleton<MasterSoundManager>.Instance;
            sound.SetMusicMute(true);

            // The next start of the game reads the mutes back into the mixer.
            Restart.QuitAndStartAgain();
            Boot();
            sound = Singleton<MasterSoundManager>.Instance;
            Assert.True(sound.IsMusicMute());
            Assert.False(sound.IsSFXMute());
            float volume;
            Assert.True(sound.audioMixerManager.audioMixer.GetFloat(sound.audioMixerManager.masterMusicChannel.volumeParameter, out volume));
            // A music mute must leave the music volume parameter at -80 dB, read back from the
            // mixer after the restart.
            Assert.Equal(-80f, volume);
        }
    }
}
