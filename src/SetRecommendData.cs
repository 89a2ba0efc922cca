public class SetRecommendData
{
	// Counts from 1: suitIndex - 1 is the Gadget of the recommended suit.
	public int suitIndex;
}
