/*
 * Contract with one operation that loads a file identified by a bundle name.
 */
namespace Brinetix.Class
{
    public interface IFontLoader
    {
        void LoadFile(string bundleName);
    }
}
