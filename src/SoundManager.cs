using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace BatLBlocks.Helpers
{
    /// <summary>
    /// Plays the XACT cues of the game's sound bank: effects in the "Default" category and music
    /// in the "Music" category, each with its own volume.
    /// </summary>
    public static class SoundManager
    {
        static AudioEngine audioEngine;
        static WaveBank waveBank;
        static SoundBank soundBank;
        /// <summary>
        /// The music cue playing now, or null.
        /// </summary>
        static Cue music;

        /// <summary>
        /// Loads the engine and both banks once, so the first cue plays without a wait. The files
        /// lie in the content folder.
        /// </summary>
        public static void Initialize(Game game, string settingsFile, string waveBankFile, string soundBankFile)
        {
            string folder = game.Content.RootDirectory;
            audioEngine = new AudioEngine(Path.Combine(folder, settingsFile));
            waveBank = new WaveBank(audioEngine, Path.Combine(folder, waveBankFile));
            soundBank = new SoundBank(audioEngine, Path.Combine(folder, soundBankFile));
        }

        /// <summary>
        /// Once a frame; the engine retires the cues that have finished.
        /// </summary>
        public static void Update()
        {
            audioEngine.Update();
        }

        public static void PlayCue(string cueName)
        {
            soundBank.PlayCue(cueName);
        }

        public static void PlayMusic(string cueName)
        {
            music = soundBank.GetCue(cueName);
            music.Play();
        }

        public static void StopMusic()
        {
            if (music != null)
            {
                music.Stop(AudioStopOptions.Immediate);
                music = null;
            }
        }

        public static void SetSoundFXVolume(float volume)
        {
            audioEngine.GetCategory("Default").SetVolume(volume);
        }

        public static void SetMusicVolume(float volume)
        {
            audioEngine.GetCategory("Music").SetVolume(volume);
        }
    }
}
