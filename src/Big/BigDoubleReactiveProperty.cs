/*
 * Serializable UniRx reactive property of BigDouble, built from an initial value.
 */
namespace Big
{
    [System.Serializable]
    public class  BigDoubleReactiveProperty : UniRx.ReactiveProperty<BigDouble>
    {
        public BigDoubleReactiveProperty(BigDouble initial) : base(initial)
        {
        }
    }
}
