/*
 * Plays one clip each time the animator enters the state this behaviour is attached to. It uses
 * the AudioSource on the animator's own game object.
 */
using UnityEngine;
/// <summary>
/// This is used on animations to play audio.  Currently it only supports
/// one audio clip but could easily be extended to play more at once or in
/// random order.
/// </summary>
public class PlayAudioOnStateEnter : StateMachineBehaviour
{
    public AudioClip openedSound;

    AudioSource audioSource;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<AudioSource>().PlayOneShot(openedSound);
    }

}
