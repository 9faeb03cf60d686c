/// <summary>
/// Value 0, Flush, is the default of an unset field.
/// </summary>
public enum TTSQueueMode
{
	Flush = 0,
	//
	// Summary:
	//     Adds the utterance's speech to the end of the playback queue.
	Add = 1,
}
