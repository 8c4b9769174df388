// The state of a level in play, set by GameplayManager and sent with the "Gameplay Event" message.
public enum GameplayState
{
	waiting,
	start,
	play,
	died,
	restart,
	restartComplete,
	reachedPopcorn,
	gameOver,
	menu
}
