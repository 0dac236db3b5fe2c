using UnityEngine;

namespace ZalbeVex.Audios
{
    /// <summary>
    /// Plays the game's clips by name: one song at a time, looping on its own source, and the sound
    /// effects on another.
    /// </summary>
    public class SoundManager : SingletonBehaviour<SoundManager>
    {
        [SerializeField]
        private AudioClip[] clips;
        [SerializeField]
        private AudioSource songSource;
        [SerializeField]
        private AudioSource sfxSource;

        public void PlaySong(string name)
        {
            songSource.clip = GetClip(name);
            songSource.loop = true;
            songSource.Play();
        }

        public void PauseSong()
        {
            songSource.Pause();
        }

        public void ResumeSong()
        {
            songSource.UnPause();
        }

        public void PlaySfx(string name, bool loop = false)
        {
            sfxSource.clip = GetClip(name);
            sfxSource.loop = loop;
            sfxSource.Play();
        }

        public void ToggleMuteSfx(bool isMute)
        {
            sfxSource.mute = isMute;
        }

        public void ToggleMuteSong(bool isMute)
        {
            songSource.mute = isMute;
        }

        private AudioClip GetClip(string name)
        {
            return System.Array.Find(clips, clip => clip.name == name);
        }
    }
}
