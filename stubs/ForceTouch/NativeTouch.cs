// Device stand-in: one touch with its pressure (maxforce below 0 where the device has no force touch).
public class NativeTouch
{
    public float force;
    public float maxforce;

    public NativeTouch(float force, float maxforce)
    {
        this.force = force;
        this.maxforce = maxforce;
    }
}
