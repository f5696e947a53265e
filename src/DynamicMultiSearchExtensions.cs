/*
 * Extension methods for running several sub-searches in one multi-search whose hits are all
 * projected to object, and for reading each result set back as typed items. DynamicMultiSearch
 * starts the search on a client, and each Search call adds a sub-search. GetResultSet picks one
 * result set by its position. For content types, it reads each hit as a
 * ContentInLanguageReference, loads the content with one repository read per language, and returns
 * the items in hit order. For other types, it casts the hits directly.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Find;
using EPiServer.Find.Cms;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelviRa.DynamicMultiSearch
{
    public static class DynamicMultiSearchExtensions
    {
        private static readonly ILogger Logger = LogManager.GetLogger();

        /// <summary>
        /// A negative index skips nothing and so returns the first set, while an index past the end
        /// makes First throw.
        /// </summary>
        public static DynamicSearchResult<T> GetResultSet<T>(this IEnumerable<SearchResults<object>> result, int index)
        {
            //get result set
            var searchResults = result.Skip(index).First();

            DynamicSearchResult<T> finalResults;
            if (typeof(IContent).IsAssignableFrom(typeof(T)))
            {
                // Extract all items with references.
                var results = searchResults.Cast<ContentInLanguageReference>().ToList();

                // Load associated content of items (doing a few reads as possible, grouping by language).
                IContentRepository contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                // A hit finds its content only if the key built from the loaded content equals the
                // hit's reference.
                Dictionary<ContentInLanguageReference, IContent> contents = new Dictionary<ContentInLanguageReference, IContent>();
                // For hits in en, sv and en, this makes two GetItems calls: one with two links for
                // en and one with a single link for sv.
                foreach (var languageGroup in results.GroupBy(x => x.Language))
                {
                    foreach (var content in
                        contentRepository.GetItems(
                            languageGroup.Select(x => x.ContentLink).ToList(),
                            new LanguageSelector(languageGroup.Key)))
                    {
                        // The indexer overwrites duplicate keys, where Add would throw.
                        contents[new ContentInLanguageReference(content)] = content;
                    }
                }

                // Build IEnumerable<T> by looking up contents for each reference.
                List<T> itemList = new List<T>();
                // Looping over the hits, not the loaded content, keeps the search order. A missing
                // item is skipped, so the count can be smaller than the number of hits.
                foreach (var reference in results)
                {
                    IContent content;
                    if (contents.TryGetValue(reference, out content) && content != null)
                    {
                        // This throws InvalidCastException if the loaded content is not a T.
                        itemList.Add((T)content);
                    }
                    else
                    {
                        Logger.Warning("Search results contain reference to a content with reference \"{0}\" in language \"{1}\" but no such content could been found.", reference.ContentLink, reference.Language);
                    }
                }

                finalResults = new DynamicSearchResult<T>(searchResults, itemList);
            } else
            {
                // Cast is lazy, so a hit that is not a T throws only when the items are
                // enumerated.
                finalResults = new DynamicSearchResult<T>(searchResults, searchResults.Cast<T>());
            }

            return finalResults;

            
        }

        public static IMultiSearch<object> DynamicMultiSearch(this IClient client)
        {
            return client.MultiSearch<object>();
        }

        /// <summary>
        /// Add a "sub" search to the multiple searches
        /// </summary>
        public static IMultiSearch<object> Search<TSource>(this IMultiSearch<object> multiSearch, Language language, Func<ITypeSearch<TSource>, ISearch<object>> searchFunction)
        {
            return multiSearch.Search<TSource, object>(language, searchFunction);
        }

        public static IMultiSearch<object> Search<TSource>(this IMultiSearch<object> multiSearch, Func<ITypeSearch<TSource>, ISearch<object>> searchFunction)
        {
            // Language.None is used when the caller gives no language.
            return multiSearch.Search(Language.None, searchFunction);
        }

    }


    /// <summary>
    /// Pairs the raw result set, which keeps its metadata, with the typed items. Enumerating it
    /// yields the items.
    /// </summary>
    public class DynamicSearchResult<T> : IEnumerable<T>
    {
        public DynamicSearchResult(SearchResults<object> results, IEnumerable<T> items)
        {
            SearchResult = results;
            Items = items;
        }

        protected IEnumerable<T> Items { get; set; }

        public SearchResults<object> SearchResult { get; set; }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        
    }

}
