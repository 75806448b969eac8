using UnityEngine;
using UnityEngine.Events;
using UniRx;
using System.Collections;

public class HoverOnSelected : Coroutiner
{
    [SerializeField] private bool invertDirection;
    [SerializeField] private float deltaZ = 30;
    [SerializeField] private float animationSpeed = 10;

    private enum Direction
    {
        GoUp,
        GoDown
    }

    IEnumerator ChangePosition(Direction direction)
    {
        var currentPosition = this.transform.localPosition;
        var increasingZ = ((direction == Direction.GoUp) != invertDirection) ? 1f : -1f;
        var finalZ = currentPosition.z + (increasingZ * deltaZ);

        var currentZ = currentPosition.z;
        while (true)
        {
            currentZ += animationSpeed * increasingZ * deltaZ * Time.deltaTime;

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
                yield break;

            yield return null;
        }
    }

    public void HoverUp()
    {
        this.StartCoroutine(this.ChangePosition(Direction.GoUp));
    }

    public void HoverDown()
    {
        this.StartCoroutine(this.ChangePosition(Direction.GoDown));
    }
}
