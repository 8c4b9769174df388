// Sits on the end screen's camera and moves the character that stands on the end screen in and out.
using UnityEngine;

public class EndScreenCamera : MonoBehaviour
{
    public Animator characterAnimator;

    private void Awake()
    {
        if (!characterAnimator)
        {
            characterAnimator = GetComponentInChildren<Animator>(true);
        }
    }

    //Show the character on the end screen
    public void MoveInCharacter()
    {
        characterAnimator.gameObject.SetActive(true);
        characterAnimator.SetBool("Active", true);
    }

    //Send the character out, e.g. on restart or when leaving for world select
    public void MoveOutCharacter()
    {
        characterAnimator.SetBool("Active", false);
    }

    //Take the character off the end screen before the next level loads
    public void RemoveCharacter()
    {
        characterAnimator.SetBool("Active", false);
        characterAnimator.gameObject.SetActive(false);
    }
}
