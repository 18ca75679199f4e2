/*
 * Builds the comparison popup tile for the products behind the given tiles. From the products it
 * derives the inputs for a comparison table: the sorted set of feature names, a per-name list of
 * the values found across products, and one shared row height sized to the longest feature value.
 * All three are computed independently from the same product list and packed into
 * ComparisonContent.
 */
using System.Collections.ObjectModel;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Pages.Popups.PopupContent.Models;
using TalroVia.Core.Pages.Tiles.Products;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Database.Models.Product;

namespace TalroVia.Core.Pages.Tiles.Comparison;

public class ComparisonTileService : IComparisonTileService
{
    private readonly IProductService _productService;

    public ComparisonTileService(IProductService productService)
    {
        _productService = productService;
    }

    public async Task<PopupTileViewModel<ComparisonContent>> GetComparisonTile(List<ITile> tiles)
    {
        var products = await _productService.GetProductsForComparison(tiles);
        var content = CreateComparisonContent(products);
        return new PopupTileViewModel<ComparisonContent>(content) { PopupTileType = PopupTileType.Comparison };
    }

    private static ComparisonContent CreateComparisonContent(List<Product> products)
    {
        var productFeatureKeys = GetSortedListOfFeatureKeys(products);
        var productKeyValueDictionary = GetFeatureKeyMapping(products);
        var tableColumnHeight = GetColumnHeightBasedOnFeatureValue(products);
        return new ComparisonContent
        {
            Products = new ObservableCollection<Product>(products),
            ProductFeatureKeys = new ObservableCollection<string>(productFeatureKeys),
            ProductFeatureKeyValueCache = new ObservableCollection<ProductFeatureDictionary>(productKeyValueDictionary),
            ColumnHeight = tableColumnHeight
        };
    }

    private static List<string> GetSortedListOfFeatureKeys(List<Product> products)
    {
        var allUniqueFeatures = new List<string>();
        foreach (var product in products)
        {
            if (product.Features != null)
            {
                foreach (var feature in product.Features)
                {
                    // Features with a null name are skipped and each name is kept once; Contains
                    // is a linear scan, so cost grows with names times features.
                    if (feature.name is not null && !allUniqueFeatures.Contains(feature.name))
                    {
                        allUniqueFeatures.Add(feature.name);
                    }
                }
            }
        }

        // Names are sorted with the default string comparer.
        return allUniqueFeatures.OrderBy(x => x).ToList();
    }

    private static List<ProductFeatureDictionary> GetFeatureKeyMapping(List<Product> products)
    {
        var keyValueDictionary = new List<ProductFeatureDictionary>();
        foreach (var product in products)
        {
            // Products without a feature list contribute nothing to any key.
            if (product.Features == null) continue;
            foreach (var feature in product.Features)
            {
                // Unlike the sorted key list, a null name matches here too, so null-named features
                // are grouped under a null key.
                var existingFeature = keyValueDictionary.Find(x => x.Key == feature.name);
                if (existingFeature is not null)
                {
                    // Values are appended in product order, but a product lacking a feature adds
                    // nothing, so a position in Values need not match a product's position; a
                    // product listing the same name twice adds two values.
                    existingFeature.Values.Add(feature.value);
                }
                else
                {
                    keyValueDictionary.Add(new ProductFeatureDictionary
                    {
                        Key = feature.name,
                        Values = new List<string?> { feature.value }
                    });
                }
            }
        }
        return keyValueDictionary;
    }
    
    private static int GetColumnHeightBasedOnFeatureValue(List<Product> products) 
    { 
        //it was tested that a column with a width of 100 which spans two rows, can fit a
        //length of 25-29 characters without issue
        //each additional 15 characters a new row should have been added to the height
        
        const int minimumHeight = 25; 
        const int charsPerRow = 15; 
 
        if (products == null || products.Count == 0) return minimumHeight; 
        // Longest feature value over all products; null or empty values and products with no
        // features count as 0.
        var maxLength = products.Max(x => x.Features == null || x.Features.Count == 0 ? 0 : x.Features.Max(y => string.IsNullOrEmpty(y.value)  ? 0 : y.value.Length));  
         
        if (maxLength == 0) return minimumHeight; 
         
        // Integer division: 14 characters give 0 and stay at 25, exactly 15 give 1 and return 50,
        // 30 give 2 and return 75.
        var heightMultiplier = maxLength / charsPerRow; 
        if (heightMultiplier >= 1)
        {
            //for each start of extra 15 chars it will add an extra row (+25) to the height
            //maxLength 16 -> 1 extra row 
            //maxLength 34 -> 2 extra rows 
            return minimumHeight + heightMultiplier * minimumHeight;
        }
        
        return minimumHeight;
    } 
}
