// Stand-in for the stlibs library of the SSR kit; the detection hands it on and calls none of its members.
namespace stlibs
{
    public class stlibs
    {
    }
}
