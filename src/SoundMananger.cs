/*
 * Singleton audio player. On Awake, the first instance gives each configured Sound its own
 * AudioSource with that Sound's clip, volume and pitch; duplicates destroy themselves before
 * reaching that step. Play and PlayLoop find a sound by name, set its pitch and start it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Sound
{  
   public string name;
   public AudioClip clip;
   [HideInInspector] public AudioSource source;
   [Range(0f,1f)]public float volume = 1f;
    [Range(0.1f,3f)]public float pitch = 1f;
}


public class SoundMananger : MonoBehaviour
{
   public Sound[] sounds;
   public static SoundMananger instance;

    void Awake()
    {   
        if(instance == null) {
           instance = this;
        
        }
        //poner como instancia en singleton
        else {
            Destroy(gameObject);
            return;
        }

        for (int i = 0; i < sounds.Length; i++)
        {
            sounds[i].source = gameObject.AddComponent<AudioSource>();
            sounds[i].source.clip = sounds[i].clip;
            sounds[i].source.volume = sounds[i].volume;
            sounds[i].source.pitch = sounds[i].pitch;
        }
    }
    public Sound Play (string name,float pitch = 1f, bool oneShot = false)
    {
      // Array.Find returns null when no name matches, so an unknown name makes the next line
      // throw.
      Sound s = Array.Find(sounds,sound => sound.name == name);
      s.pitch = pitch;
       s.source.pitch = pitch;
      // A one-shot plays over any earlier playback on the same source instead of restarting it.
      if(oneShot) {
       s.source.PlayOneShot(s.clip);
      } else {
       s.source.Play();
      }
      
      return s;
    }
    public Sound PlayLoop (string name,float pitch = 1f)
    {
      Sound s = Array.Find(sounds,sound => sound.name == name);
      s.pitch = pitch;
       s.source.pitch = pitch;
      s.source.loop = true;
        s.source.Play();
      return s;
    }
}
