/*
 * Four levels valued 100, 200, 400 and 800, each doubling the previous one.
 */
namespace DravoNia.UI
{
    public enum MipmapLevel
    {
        Level100 = 100,
        Level200 = 200,
        Level400 = 400,
        Level800 = 800
    }
}
