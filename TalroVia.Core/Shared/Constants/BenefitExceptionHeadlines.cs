/*
 * Holds two fixed, read-only lists of product-category headline texts written out in German,
 * English, French, Dutch, Polish, Italian and Czech. The lists sit apart from the comparison
 * headlines, and the two sets overlap only in part.
 */
using System.Collections.Immutable;

namespace TalroVia.Core.Shared.Constants;

public static class BenefitExceptionHeadlines
{
    /// <summary>
    /// Holds exact headline strings, with each language variant as its own entry, so a headline in
    /// another language needs its own entry. Nothing here normalizes case, accents or spacing, so
    /// an entry must match a headline letter for letter.
    /// </summary>
    public static readonly ImmutableList<string> ExceptionHeadlinesForBenefits =
    [
        "Rollladenzubehör", "Roller shutter accessories", "Supplementary systems", "Accessoires de volets roulants", "Systèmes de moustiquaires", "Rolluiksystemen",
        "Kant-en-klare rolluikelementen", "Rolluik accessoires", "Insectenwerende systemen", "Niet-geïsoleerde profielsystemen", "Brandwerende systemen", "Daksystemen",
        "Aanvullende systemen", "Systemy roletowe", "Systemy roletowe - Akcesoria do rolet", "Systemy ochrony przed insektami", "Systemy bez izolacji termicznej",
        "Systemy ochrony przeciwpożarowej", "Systemy pokryć dachowych", "Systemy uzupełniające", "Sistemi avvolgibili", "Elementi prefabbricati per avvolgibili",
        "Accessori per avvolgibili", "Zanzariera", "Sistemi di profili non isolati", "Sistemi tagliafuoco", "Sistemi di copertura", "Sistemi supplementari", "Roletové systémy",
        "Hotové roletové prvky", "Roletové příslušenství", "Systémy ochrany proti hmyzu", "Profilové systémy bez izolace", "Protipožární systémy", "Střešní systémy",
        "Doplňkové systémy", "Rollladenstäbe", "Lames de volets roulants", "Roller shutter slats", "Rollladenblenden", "Roller shutter panels", "Caissons de volets roulants",
        "Rollladen Fertigelemente", "Roller shutter finished elements", "Éléments préfabriqués pour volets roulants", "Rolltor Systemware", "Rolltor Fertigelemente",
        "Sonnenschutz Systemware", "Sonnenschutz Fertigelemente", "Zip Screen System", "Sun protection finished elements", "Roller door finished elements", "Système Zip-Screen",
        "Éléments préfabriqués pour protection solaire", "Éléments préfabriqués pour porte roulante"
    ];

    /// <summary>
    /// Kept apart from the main list and holds the English and French "Roller door systems"
    /// headlines, which the main list does not contain. Only "Roller door finished elements"
    /// appears there.
    /// </summary>
    public static readonly ImmutableList<string> ChildrenExceptionHeadlinesForBenefits =
    [
        "Roller door systems", "Systèmes de porte roulante"
    ];
}
