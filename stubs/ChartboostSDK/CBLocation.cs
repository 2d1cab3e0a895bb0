// Ad service stand-in: Chartboost ad locations.
namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        /// <summary>
        /// Default is the only location in this stub, while the Chartboost SDK defines many named
        /// ones.
        /// </summary>
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string name;

        CBLocation(string name) { this.name = name; }

        public override string ToString() { return name; }
    }
}
