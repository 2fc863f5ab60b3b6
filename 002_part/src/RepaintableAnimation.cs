/*
 * Update advances time only while Playing, raises the event once per run when time reaches
 * eventTime, and clamps at length, setting Ended. Restart rewinds through Reset and then plays;
 * Reset alone rewinds, stops and shows the first frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A frame animation that repaints its sprite renderer: it plays its frames once over its length
/// and raises OnAnimationEvent when it passes its event time.
/// </summary>
public class RepaintableAnimation : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private List<Sprite> frames = new List<Sprite>();
    [SerializeField] private float length = 1f;
    [SerializeField] private float eventTime = 0.5f;

    private float time;
    private bool eventRaised;

    public event Action<RepaintableAnimation> OnAnimationEvent = delegate { };

    public bool Playing { get; set; }

    public bool Ended { get; private set; }

    public List<Sprite> Frames
    {
        get { return frames; }
        set { frames = value; }
    }

    public void Restart()
    {
        Reset();
        Playing = true;
    }

    public void Reset()
    {
        time = 0f;
        eventRaised = false;
        Ended = false;
        Playing = false;
        Repaint();
    }

    private void Update()
    {
        if (!Playing)
        {
            return;
        }
        time += Time.deltaTime;
        if (!eventRaised && time >= eventTime)
        {
            eventRaised = true;
            // eventRaised is set before the event is raised, and only Reset clears it again.
            OnAnimationEvent(this);
        }
        if (time >= length)
        {
            // Clamping holds Repaint on the last frame after the run ends.
            time = length;
            Playing = false;
            Ended = true;
        }
        Repaint();
    }

    private void Repaint()
    {
        if (spriteRenderer == null || frames.Count == 0)
        {
            return;
        }
        // The index scales time across the list: with 4 frames and length 1, time 0.6 gives
        // (int)2.4 = 2; Min keeps time equal to length from indexing past the end.
        int frame = Mathf.Min(frames.Count - 1, (int)(time / length * frames.Count));
        spriteRenderer.sprite = frames[frame];
    }
}
