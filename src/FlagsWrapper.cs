/// <summary>
/// Holds flags of type T as bits of one int, unboxing each T through object as an int, and offers
/// bitwise test, set, clear and toggle.
/// </summary>
public class FlagsWrapper<T> where T : struct
{
    private int iFlags;


    public FlagsWrapper(T flags)
    {
        this.iFlags = (int)(object)flags; 
    }

    public FlagsWrapper(int flags)
    {
        this.iFlags = flags;
    }

    public FlagsWrapper()
    {
    
    }

    public bool Has(T mask)
    {
        int imask = (int)(object)mask;

        // True only if every mask bit is set: flags 6 (110) with mask 2 gives true, mask 3 gives
        // false.
        return (iFlags & imask) == imask;
    }

    public void Set(T mask)
    {
        iFlags |= (int)(object)mask;
    }

    public void Set(T mask, bool value)
    {
        if (value)
        {
            this.Set(mask);
        }
        else
        {
            this.Reset(mask);
        }
    }

    public void Reset(T mask)
    {
        int imask = (int)(object)mask;

        iFlags &= ~imask;
    }

    public void Toggle(T mask)
    {
        int imask = (int)(object)mask;

        iFlags ^= imask;
    }

    public T Get()
    {
        return (T)(object)iFlags;
    }



}
