/*
 * Slides this object along its right axis toward the current score at speed units per second.
 * Positive offsets are scaled by maxOffset / maxScore and negative ones by minOffset / minScore.
 * For example, with maxOffset 2 and maxScore 10 the rate is 0.2, so score 5 ends 1 unit from the
 * start.
 */
using UnityEngine;

public class TapTapCursorPuzzle : MonoBehaviour
{
    public float minOffset;
    public float maxOffset;
    public float speed;
    private float currentOffset;
    private float minOffsetRate;
    private float maxOffsetRate;
    private int score;
    private Vector3 initialLocalPosition;

    public void Init(int minScore, int maxScore)
    {
        this.initialLocalPosition = this.transform.localPosition;
        this.currentOffset = 0f;
        // These are float-by-int divisions, so a zero score bound gives an infinite rate rather
        // than an exception.
        this.minOffsetRate = minOffset / minScore;
        this.maxOffsetRate = maxOffset / maxScore;
        this.score = 0;
    }

    public void Resume()
    {
        this.transform.localPosition = this.initialLocalPosition;
        this.currentOffset = 0f;
        this.score = 0;
    }

    public void Show()
    {
        this.Resume();
    }

    public void Hide()
    {
        this.Resume();
    }

    public void UpdateScore(int newScore)
    {
        this.score = newScore;
    }

    public void Loop()
    {
        float delta = Time.deltaTime * this.speed;
        // The offset snaps to the score when within one step, so it lands exactly on it instead of
        // overshooting back and forth.
        if (Mathf.Abs(this.currentOffset - score) < delta)
        {
            this.currentOffset = this.score;
        }
        else if(score > this.currentOffset)
        {
            this.currentOffset += delta;
        }
        else
        {
            this.currentOffset -= delta;
        }
        if (this.currentOffset >= 0)
        {
            // Uses transform.right as it is now, so the direction follows the object's current
            // rotation.
            this.transform.localPosition = this.initialLocalPosition + this.transform.right * this.currentOffset * this.maxOffsetRate;
        }
        else
        {
            this.transform.localPosition = this.initialLocalPosition + this.transform.right * this.currentOffset * this.minOffsetRate;
        }
    }

    public bool IsOnAction(int currentScore)
    {
        // true until the displayed offset is within 0.001 of the given score.
        return Mathf.Abs(currentScore - this.currentOffset) > 0.001f;
    }
}
