// Stand-in for Polyglot (localisation): what Localization tells when the selected language changes.
namespace Polyglot
{
    public interface ILocalize
    {
        void OnLocalize();
    }
}
