/// <summary>
/// Pairs a value with a weight; positive weights mark a provider as active.
/// </summary>
public class WeightedObject<T> {
	public double weight;
	public T value;
}
