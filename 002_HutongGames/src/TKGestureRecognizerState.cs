/// <summary>
/// Recognizer states numbered 0 to 4; Possible is the default value.
/// </summary>
public enum TKGestureRecognizerState
{
	Possible,
	Began,
	FailedOrEnded,
	RecognizedAndStillRecognizing,
	Recognized
}
