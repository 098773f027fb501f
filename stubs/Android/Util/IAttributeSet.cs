// Stand-in for Mono.Android's Android.Util.IAttributeSet: the XML attributes a view is inflated with.
namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }
}
