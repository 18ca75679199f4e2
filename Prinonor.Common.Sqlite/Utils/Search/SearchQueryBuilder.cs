/*
 * Builds and runs a free-text search by replacing a placeholder in the caller's SQL with generated
 * LIKE conditions. Configuration is fluent and stateful: SearchFor sets the terms, SearchIn the
 * columns, WithAdditionalParameters the caller's own positional parameters, and
 * DoNotReplaceUmlauts turns folding off. Every term must match in at least one column. Umlaut
 * folding is applied both to the column expressions in SQL and to the bound terms, so the two
 * compare alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Utils.Search
{
	public class SearchQueryBuilder
	{
		public const string SearchPlaceholder = "__SEARCH__";

		/// <summary>
		/// Applied in list order; in the SQL form, the first pair ends up in the innermost REPLACE.
		/// </summary>
		private static readonly List<Tuple<string, string>> UmlautReplacements = new List<Tuple<string, string>>
		{
			Tuple.Create("Ü", "U"),
			Tuple.Create("ü", "u"),
			Tuple.Create("Ö", "O"),
			Tuple.Create("ö", "o"),
			Tuple.Create("Ä", "A"),
			Tuple.Create("ä", "a"),
			Tuple.Create("ß", "s")
		};

		private readonly string _baseQuery;

		private IEnumerable<string> _searchTerms;
		private IEnumerable<string> _searchProperties;
		private object[] _additionalParameters;
		private bool _replaceUmlauts = true;

		public SearchQueryBuilder(string baseQuery)
		{
			_baseQuery = baseQuery ?? throw new ArgumentNullException(nameof(baseQuery));
			if (!baseQuery.Contains(SearchPlaceholder))
			{
				throw new ArgumentException(@"baseQuery must contain the SearchPlaceholder Wildcard somewhere in its query! 
					This gets replaced by the actual search string. Example:
					select * from Table where "" + SearchQueryBuilder.SearchPlaceholder");
			}			
		}

		public SearchQueryBuilder SearchFor(params string[] searchTerms)
		{
			_searchTerms = searchTerms;

			return this;
		}

		public SearchQueryBuilder SearchFor(string searchTerm, char splitCharacter)
		{
			// A null term leaves no terms, so BuildQuery emits "1" and no search parameters are
			// bound.
			_searchTerms = searchTerm?.Split(new[] { splitCharacter }, StringSplitOptions.RemoveEmptyEntries);

			return this;
		}

		public SearchQueryBuilder SearchFor(IEnumerable<string> searchTerms)
		{
			_searchTerms = searchTerms;

			return this;
		}

		public SearchQueryBuilder SearchIn(params string[] searchProperties)
		{
			_searchProperties = searchProperties;

			return this;
		}

		public SearchQueryBuilder SearchIn(IEnumerable<string> searchProperties)
		{
			_searchProperties = searchProperties;

			return this;
		}

		public SearchQueryBuilder DoNotReplaceUmlauts()
		{
			_replaceUmlauts = false;
			return this;
		}

		public SearchQueryBuilder WithAdditionalParameters(params object[] additionalParameters)
		{
			_additionalParameters = additionalParameters;

			return this;
		}

		/// <summary>
		/// SearchIn must have been called before this point, while search terms remain optional.
		/// </summary>
		public Task<List<T>> Execute<T>(SQLiteAsyncConnection connection)
			where T : new()
		{
			SimpleContracts.RequiresNotNull(_searchProperties, nameof(_searchProperties));

			string query = BuildQuery();
			object[] parameters = BuildParameters();

			return connection.QueryAsync<T>(query, parameters);
		}

		public string BuildQuery()
		{
			//if no search terms have been specified return a always true expression (1),
			//so that it is different from not configuring search
			string searchSql = _searchTerms?.Any() == true
				? CreateSearchString(_searchTerms, _searchProperties, GetParameterStartIndex(),_replaceUmlauts)
				: "1";

			// Every occurrence of the placeholder receives the same condition text.
			string query = _baseQuery.Replace(SearchPlaceholder, searchSql);

			return query;
		}

		private int GetParameterStartIndex()
		{
			// Search placeholders are numbered after the caller's own parameters: with 2
			// additional parameters, the terms bind as ?3, ?4 and so on.
			return _additionalParameters?.Length ?? 0;
		}

		/// <summary>
		/// The parameter order mirrors that numbering, with additional parameters first and then
		/// the terms, folded when folding is on.
		/// </summary>
		private object[] BuildParameters()
		{
			if (_searchTerms == null && _additionalParameters == null)
			{
				return new object[0];
			}

			if (_searchTerms == null)
			{
			return _additionalParameters;
			}

			IEnumerable<string> searchTerms =
				_replaceUmlauts
					? _searchTerms.Select(ReplaceUmlauts)
					: _searchTerms;
			
			
			if (_additionalParameters == null)
			{
				var onlySearchTermParameters = searchTerms.ToArray();
				return onlySearchTermParameters;	
			}

			return _additionalParameters.Concat(searchTerms).ToArray();
		}

		public static string ReplaceUmlautsSql(string parameter)
		{
			// The capacity is only an estimate: the wrapper text for each pair plus the length of
			// the expression.
			var stringBuilder = new StringBuilder(UmlautReplacements.Count*"REPLACE(, '_', '_')".Length+ parameter.Length);
			foreach (Tuple<string, string> _ in UmlautReplacements)
			{
				// Opens one REPLACE per pair before the expression and closes them in the same
				// order, so Name becomes REPLACE(REPLACE(...(Name, 'Ü', 'U'), 'ü', 'u')..., 'ß',
				// 's').
				stringBuilder.Append("REPLACE(");
			}

			stringBuilder.Append(parameter);

			foreach (Tuple<string, string> umlautReplacement in UmlautReplacements)
			{
				stringBuilder.Append(", '").Append(umlautReplacement.Item1).Append("', '").Append(umlautReplacement.Item2).Append("')");
			}

			return stringBuilder.ToString();
		}

		public static string ReplaceUmlauts(string parameter)
		{
			foreach (Tuple<string, string> umlautReplacement in UmlautReplacements)
			{
				parameter = parameter.Replace(umlautReplacement.Item1, umlautReplacement.Item2);
			}

			return parameter;
		}

		public static string CreateSqlSearchString(
			int index,
			IEnumerable<string> sqlSearchedProperties,
			bool replaceUmlauts = true)
		{
			// ?N is SQLite's 1-based numbered parameter, hence index + 1; term 0 with an offset of
			// 2 gives ?3, and every column tested for that term reuses ?3.
			string like = $" like '%'|| ?{index + 1} ||'%'";
			IEnumerable<string> likes =
				replaceUmlauts
					? sqlSearchedProperties.Select(property => ReplaceUmlautsSql(property) + like)
					: sqlSearchedProperties.Select(property => property + like);

			string searchString = string.Join(" or ", likes);

			return "(" + searchString + ")";
		}

		public static string CreateSearchString(IEnumerable<string> searchTerms,
			IEnumerable<string> sqlSearchedProperties,
			int parameterStartOffset = 0,
			bool replaceUmlauts = true)
		{
			// Aggregate throws on an empty sequence, so at least one term is required, which
			// BuildQuery checks with Any. Two terms over columns a and b give "(a like ... ?1 ...
			// or b like ... ?1 ...) and (a like ... ?2 ... or b like ... ?2 ...)".
			string searchString = searchTerms
				.Select((_, i) => CreateSqlSearchString(i + parameterStartOffset, sqlSearchedProperties, replaceUmlauts))
				.Aggregate((current, next) => current + " and " + next);

			return searchString;
		}
	}
}
