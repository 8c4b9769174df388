using UnityEngine;

[RequireComponent(typeof(Animation))]
public class MenuAnimation : MonoBehaviour 
{
	public AnimationClip moveInAnimation;				// The menu flying in
	public bool moveInReversed;							// If the menu should be flying in reversed
	public float moveInDelay;							// How much should the moveInAnimation should be delayed
	public AnimationClip moveOutAnimation;				// The menu flying out
	public bool moveOutReversed;						// If the menu should be flying out reversed
	public float moveOutDelay;							// How much should the moveOutAnimation should be delayed	

	private float moveInTimer 	= 0.0f;					// Timer for playment of the animation
	private float moveOutTimer 	= 0.0f;					// Timer for playment of the animation
	private Animation myAnimation;						// The characters animation component
	private bool initialized = false;					// If the initialization is finished

	public enum moveState								
	{					
		MoveIn,											// Move in state
		MoveOut											// Move out state	
	}
	
	/// <summary>
	/// Initialize variables, animation clips and wrap modes
	/// </summary>
	private void Init ()
	{
		myAnimation = gameObject.GetComponent<Animation>();
		myAnimation.playAutomatically = false;
		
		myAnimation.AddClip(moveInAnimation, moveInAnimation.name);	// Add the move in animation
		myAnimation[moveInAnimation.name].wrapMode =  WrapMode.Once;
		
		myAnimation.AddClip(moveOutAnimation, moveOutAnimation.name);	// Add the move out animation
		myAnimation[moveOutAnimation.name].wrapMode = WrapMode.Once;

		initialized = true;                                  // Set the initialization to true
	}

	#region Mono Functions

	private void OnEnable ()
	{
		//Start by initialization
		if(!initialized)                          // If the script has not been enabeled (if it's the first time in the game)
		{
			Init();								  // Initialize
		}
		moveInTimer = 0; 						  // Reset the timer
		moveOutTimer = 0; 						  // Reset the timer
	}

	void Update () 
	{
		if (moveInTimer > 0.0f)                                                           		// Animating
		{	                                      								
			moveInTimer -= Time.deltaTime;                    						 		// Reduce the timer by this frame
			if(moveInTimer <= 0.0f)                             						 	// Waited enough and have not started moving yet
			{
				ResetAnimation(moveInAnimation.name, moveInReversed);
				myAnimation.Play(moveInAnimation.name);                       		 	// Start the animation
				moveInTimer = 0.0f;                              							// reset the timer
			}
		}
		else if (moveOutTimer > 0.0f)														// Moving out
		{
			moveOutTimer -= Time.deltaTime;													// Reduce the timer by this frame
			if(moveOutTimer <= 0.0f)														// Waited enough and have not started moving yet
			{
				ResetAnimation(moveOutAnimation.name, moveOutReversed);
				myAnimation.Play(moveOutAnimation.name);									// Start the animation
				moveOutTimer = 0.0f;														// reset the timer
			}
		}
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// Play slideIn or slideOut animation
	/// </summary>
	public float PlayAnimation (moveState state)
	{
		if(state == moveState.MoveIn)
		{

			if(moveInDelay == 0.0f)
			{
				ResetAnimation(moveInAnimation.name, moveInReversed);
				myAnimation.Play(moveInAnimation.name);
			}
			else
			{
				myAnimation.Play(moveInAnimation.name);
				myAnimation.Sample();
				myAnimation.Stop();	
				moveInTimer = moveInDelay;
			}

			return moveInDelay + moveInAnimation.length;
		}
		else if (state == moveState.MoveOut)
		{
			if(moveOutDelay == 0.0f)
			{
				ResetAnimation(moveOutAnimation.name, moveOutReversed);
				myAnimation.Play(moveOutAnimation.name);
			}
			else
			{
				moveOutTimer = moveOutDelay;
			}

			return moveOutDelay + moveOutAnimation.length;
		}
		Debug.Log("Something went wrong in MenuAnimation: "+ gameObject.name);
		return 0.0f;
	}	

	#endregion

	#region Private Functions

	/// <summary>
	/// Reset the animation to its start, forward or reversed
	/// </summary>
	private void ResetAnimation(string animationName, bool reversed)
	{
		if(reversed)
		{
			myAnimation[animationName].normalizedTime = 1.0f;
			myAnimation[animationName].speed = -1.0f;
		}
		else
		{
			myAnimation[animationName].normalizedTime = 0.0f;
			myAnimation[animationName].speed = 1.0f;
		}
	}

	#endregion
}
