/*
 * Defines the game modes and the serialized settings for each block kind, plus a singleton
 * component that holds the block and no-brick arrays and the prefix strings. The first BlockTypes
 * to wake claims the static instance.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public enum GameType {
    Normal,
    Fit,
    Tap
}

[System.Serializable]
public class BlockType
{
    public string name;
    public GameObject prefab;
    public float ratio = 0.1f;

    public float tapUpBase = 1f;
    public float tapUpRatio = 0.1f;
    public float tapDownRatio = 0.1f;
}


public class BlockTypes : MonoBehaviour
{
    public BlockType[] blocks;
    public BlockType[] noBricks;
    public string[] prefixes;
    public static BlockTypes instance;

    void Awake () { 
        if (instance == null) {
            instance = this;
        }
        else {
            // A later copy removes its whole GameObject, so instance keeps pointing at the first
            // one.
            Destroy(gameObject);
            return;
        }
    }


}
