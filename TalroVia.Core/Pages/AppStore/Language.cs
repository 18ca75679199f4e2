/*
 * Immutable, value-compared language entry with a code, a display name and an identifier.
 */
namespace TalroVia.Core.Pages.AppStore;
public record Language(string LanguageCode, string LanguageDisplayName, Guid LanguageId);
