/*
 * Describes a vertical motion as a list of steps and builds it into a paused DOTween sequence that
 * loops without end. Init must run before getAnimation; until then getAnimation returns null.
 */
using System;
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class Movement {
  [Range(-1f, 1f)]
  public float amount;
  public float duration;
  public float delay;
}

[System.Serializable]
public class MovementRotine
{
    public Movement[] movements;
    public float interval;
    public Ease ease = Ease.Linear;
    public int minLevel = -1;
    public int maxLevel = -1;



    private Sequence animation;

    public static float finalPos = 4.14f;
    public static float initPos = -1.84f;

    public void Init(Transform transform, bool isRelative) {

        float initPosition = transform.position.y;

        animation = DOTween.Sequence();
        for (int i = 0; i < movements.Length; i++) {
            Movement mov = movements[i];

            // Each step's Y is a fraction of the distance from the start height to finalPos; for
            // example, from y = -1.84 with amount 0.5 the result is (4.14 + 1.84) * 0.5 = 2.99.
            float newAmmount =  ((finalPos - initPosition) * (mov.amount));

            Tweener tweener = transform.DOMoveY(newAmmount, mov.duration).SetDelay(mov.delay);

            // The callbacks are registered only once, on the first step, so "BreathIn" plays on
            // start, on rewind and at each completed loop.
            if(i == 0 && isRelative) {
              animation.OnRewind(() => {
                SoundMananger.instance.Play("BreathIn");
              });
              animation.OnStart(() => {
                SoundMananger.instance.Play("BreathIn");
              });
              animation.OnStepComplete(() => {
                SoundMananger.instance.Play("BreathIn");
              });
            }


            animation.Append(tweener).SetRelative();

        }
        animation.SetEase(ease);
        animation.SetLoops(-1);
        // The sequence is left paused, so the caller decides when it runs; SetLoops(-1) makes it
        // repeat forever.
        animation.Pause();

    }

    public Sequence getAnimation() {

        return animation;
    }
}
