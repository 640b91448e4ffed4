/*
 * Loops an hourglass animation while the object is active. Each cycle plays the rotation tween
 * through PlayFormStart and both sand fills through PlayFormEnd, then waits before the next cycle.
 * OnEnable starts the loop and OnDisable stops it.
 */
using System.Collections;
using Galvaro.Tools;
using UnityEngine;

public class Animation_HourGlass : MonoBehaviour
{
    [SerializeField]
    private TweenRotation hourGlass;

    [SerializeField]
    private TweenFill topSand;

    [SerializeField]
    private TweenFill bottomSand;

    private void Awake()
    {
        hourGlass.duration = 0.4f;
        topSand.duration = 2f;
        bottomSand.duration = 2f;
    }

    private void OnEnable()
    {
        StartCoroutine(PlayAnim());
    }

    private IEnumerator PlayAnim()
    {
        while (base.gameObject.activeSelf)
        {
            GalvaroTweensAnimator.PlayFormStart(hourGlass);
            GalvaroTweensAnimator.PlayFormEnd(topSand);
            GalvaroTweensAnimator.PlayFormEnd(bottomSand);
            // The 3 s wait is longer than the 2 s fills set in Awake, so there is about a 1 s rest
            // between cycles.
            yield return new WaitForSeconds(3f);
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
