/*
 * One feature key with its list of values, as cached for a comparison.
 */
namespace TalroVia.Core.Pages.Popups.PopupContent.Models
{
    public class ProductFeatureDictionary
    {
        public string Key { get; set; }

        public List<string> Values { get; set; }
    }
}
