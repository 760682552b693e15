/*
 * On Awake, builds every configured routine against objectToMove and collects each paused sequence
 * into animations, in the same order as rotines.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MovementRotines : MonoBehaviour
{
  public MovementRotine[] rotines;
  public Transform objectToMove;
  public bool isRelative;
  public int testRoutine = -1;

  public List<Sequence> animations = new List<Sequence>();

    private void Awake() {

        for (int i = 0; i < rotines.Length; i++) {

            MovementRotine routine = rotines[i];

            routine.Init(objectToMove, isRelative);

            animations.Add(routine.getAnimation());

        }
    }
}
