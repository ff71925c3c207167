// Stand-in for the host CRM's SDK (namespaces Act.Shared.*), which can't be had here. Its licence
// manager always refuses: no premium tier and no premium serial.
namespace Act.Shared.Collections
{
    /// <summary>A sort order; the plug-in passes none, so records come in the order they were saved.</summary>
    public class SortCriteria
    {
    }
}

namespace Act.Shared.Licensing
{
    public enum ProductTier { Standard, Premium, Premier }

    public class LicenseManager
    {
        public ProductTier ProductTier => ProductTier.Standard;
        public bool IsSerialPremiumPlus => false;
    }
}
