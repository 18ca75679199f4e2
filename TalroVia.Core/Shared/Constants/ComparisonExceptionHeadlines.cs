/*
 * Holds two read-only lists of product-category headline texts for comparison, in the same set of
 * languages as the benefit headlines. The entries differ from the benefit lists, so each set must
 * be edited on its own.
 */
using System.Collections.Immutable;

namespace TalroVia.Core.Shared.Constants;

public static class ComparisonExceptionHeadlines
{
    /// <summary>
    /// Covers the general system categories in each language plus sun-protection and roller-door
    /// headlines. "Roller door systems" sits here in the main list, whereas the benefit constants
    /// keep it among their child headlines.
    /// </summary>
    public static readonly ImmutableList<string> ExceptionHeadlinesForComparison =
    [
        "Rollladensysteme", "Rollladenzubehör", "Insektenschutzsysteme", "Unisolierte Systeme", "Brandschutzsysteme", "Überdachungssysteme", "Ergänzungssysteme", "Roller shutter systems",
        "Roller shutter accessories", "Insect screen", "Non-insulated profile systems", "Fire protection systems", "Roofing systems", "Supplementary systems", "Systèmes de volets roulants",
        "Accessoires de volets roulants", "Systèmes de moustiquaires", "Systèmes de profilés non isolés", "Systèmes coupe-feu", "Systèmes de toiture", "Systèmes complémentaires", "Rolluiksystemen",
        "Kant-en-klare rolluikelementen", "Rolluik accessoires", "Insectenwerende systemen", "Niet-geïsoleerde profielsystemen", "Brandwerende systemen", "Daksystemen", "Aanvullende systemen",
        "Systemy roletowe", "Systemy roletowe - Akcesoria do rolet", "Systemy ochrony przed insektami", "Systemy bez izolacji termicznej", "Systemy ochrony przeciwpożarowej",
        "Systemy pokryć dachowych", "Systemy uzupełniające", "Sistemi avvolgibili", "Elementi prefabbricati per avvolgibili", "Accessori per avvolgibili", "Zanzariera",
        "Sistemi di profili non isolati", "Sistemi tagliafuoco", "Sistemi di copertura", "Sistemi supplementari", "Roletové systémy", "Hotové roletové prvky", "Roletové příslušenství",
        "Systémy ochrany proti hmyzu", "Profilové systémy bez izolace", "Protipožární systémy", "Střešní systémy", "Doplňkové systémy", "Sonnenschutzsysteme", "Sun protection systems",
        "Systèmes de protection solaire", "Rolltorsysteme", "Roller door systems", "Systèmes de porte roulante", "Protection moustiquaire", "Fire and smoke protection systems",
        "Supplemental systems"
    ];

    /// <summary>
    /// Holds no entries, so any lookup against it finds nothing.
    /// </summary>
    public static readonly ImmutableList<string> ChildrenExceptionHeadlinesForComparison = [];
}
