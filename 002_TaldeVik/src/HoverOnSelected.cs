/*
 * Moves this object along its local z by deltaZ when HoverUp or HoverDown is called, animating the
 * move in a coroutine. Each call stops the running animation and starts a new one. An interrupted
 * animation leaves moving set, so the new target is built from the old target, and up then down
 * returns to the start instead of drifting.
 */
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using System.Collections;

public class HoverOnSelected : Coroutiner
{
    [SerializeField] private bool invertDirection;
    [SerializeField] private float deltaZ = 30;
    [SerializeField] private float animationSpeed = 10;

    private Coroutine running;
    private bool moving;
    private float targetZ;

    private enum Direction
    {
        GoUp,
        GoDown
    }

    IEnumerator ChangePosition(Direction direction)
    {
        var currentPosition = this.transform.localPosition;
        // invertDirection swaps the sign, so GoUp then moves toward negative z.
        var increasingZ = ((direction == Direction.GoUp) != invertDirection) ? 1f : -1f;
        // Example: at z = 0 with deltaZ 30, HoverUp targets 30; a HoverDown while still moving
        // targets 30 - 30 = 0.
        var finalZ = (moving ? targetZ : currentPosition.z) + (increasingZ * deltaZ);
        targetZ = finalZ;
        moving = true;

        var currentZ = currentPosition.z;
        while (true)
        {
            // With speed 10 and deltaZ 30 at 60 fps, each frame moves 5 units, about six frames
            // per hover.
            currentZ += animationSpeed * increasingZ * deltaZ * Time.deltaTime;

            // Overshoot is clamped so that the equality test below can end the loop.
            if (increasingZ == -1f && currentZ < finalZ)
            {
                currentZ = finalZ;
            }
            else if (increasingZ == 1f && currentZ > finalZ)
            {
                currentZ = finalZ;
            }
            
            currentPosition.z = currentZ;
            this.transform.localPosition = currentPosition;
            if(currentZ == finalZ)
            {
                moving = false;
                yield break;
            }

            yield return null;
        }
    }

    public void HoverUp()
    {
        if (this.running != null) this.StopCoroutine(this.running);
        this.running = this.StartCoroutine(this.ChangePosition(Direction.GoUp));
    }

    public void HoverDown()
    {
        if (this.running != null) this.StopCoroutine(this.running);
        this.running = this.StartCoroutine(this.ChangePosition(Direction.GoDown));
    }
}
