/*
 * Holds one SoundManager and one AtlasManager for the whole run, created when LuaHelper is first
 * used and handed out by its two getters. SoundManager loads a clip from Resources by path on each
 * call, then plays it through a given AudioSource, at a point in the world, or on its own
 * background source. AtlasManager hands out one Material per name and makes it on the first
 * request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LuaFramework
{
    public static class LuaHelper
    {
        private static SoundManager s_soundManager = new SoundManager();
        private static AtlasManager s_atlasManager = new AtlasManager();

        public static SoundManager GetSoundManager()
        {
            return s_soundManager;
        }

        public static AtlasManager GetAtlasManager()
        {
            return s_atlasManager;
        }
    }

    /// <summary>Plays clips from Resources through AudioSources; a clip that is not there plays nothing.</summary>
    public class SoundManager
    {
        private AudioSource m_backSource;

        public void Play3DSoundOneShot(string path, AudioSource source)
        {
            AudioClip clip = Resources.Load<AudioClip>(path);
            if (clip != null)
            {
                // PlayOneShot leaves source.clip alone, so several shots can overlap each other
                // and any looping clip on the same source.
                source.PlayOneShot(clip);
            }
        }

        public void Play3DSound(string path, AudioSource source)
        {
            AudioClip clip = Resources.Load<AudioClip>(path);
            if (clip != null)
            {
                // Replaces whatever the source was playing, and the clip loops until the source is
                // stopped.
                source.clip = clip;
                source.loop = true;
                source.Play();
            }
        }

        public void PlayClipAtPoint(string path, Vector3 position)
        {
            AudioClip clip = Resources.Load<AudioClip>(path);
            if (clip != null)
            {
                // Unity makes a temporary source at the position and removes it when the clip
                // ends, so nothing here needs cleaning up.
                AudioSource.PlayClipAtPoint(clip, position);
            }
        }

        /// <summary>Plays the background music and returns its length in seconds, 0 when it is not there.</summary>
        public float PlayBacksound(string path)
        {
            AudioClip clip = Resources.Load<AudioClip>(path);
            if (clip == null)
            {
                return 0f;
            }
            // Made on the first call that finds a clip and reused afterwards, so each new track
            // replaces the last; loop is not set, so a track plays once and the returned length
            // tells the caller when it ends.
            if (m_backSource == null)
            {
                m_backSource = new GameObject("BackSound").AddComponent<AudioSource>();
            }
            m_backSource.clip = clip;
            m_backSource.Play();
            return clip.length;
        }
    }

    /// <summary>The UI materials by name, one shared instance each.</summary>
    public class AtlasManager
    {
        private Dictionary<string, Material> m_materials = new Dictionary<string, Material>();

        public Material GetMaterial(string name)
        {
            Material material;
            // Every material stays in the dictionary for the rest of the run; nothing here removes
            // one.
            if (!m_materials.TryGetValue(name, out material))
            {
                material = new Material();
                material.name = name;
                m_materials[name] = material;
            }
            return material;
        }
    }
}
