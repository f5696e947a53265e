/*
 * Stand-in for the CMS's search service and its client: an in-memory index in which a sub-search
 * for a type matches, in the order indexed, every object of that type. It does no text analysis,
 * so the language changes no hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EPiServer.Find
{
    public interface IClient
    {
        IMultiSearch<TResult> MultiSearch<TResult>();
    }

    public interface IMultiSearch<TResult>
    {
        IMultiSearch<TResult> Search<TSource, TProjection>(Language language, Func<ITypeSearch<TSource>, ISearch<TProjection>> searchFunction);

        IEnumerable<SearchResults<TResult>> GetResult();
    }

    public interface ISearch<out T>
    {
        IEnumerable<T> Hits { get; }
    }

    public interface ITypeSearch<out T> : ISearch<T>
    {
    }

    public static class SearchExtensions
    {
        public static ISearch<TResult> Select<TSource, TResult>(this ITypeSearch<TSource> search, Func<TSource, TResult> selector)
        {
            return new TypeSearch<TResult>(search.Hits.Select(selector));
        }
    }

    public class Language
    {
        public static readonly Language None = new Language(null);

        public Language(string name)
        {
        }
    }

    public class SearchResults<T> : List<T>
    {
        public SearchResults(IEnumerable<T> hits) : base(hits)
        {
        }

        /// <summary>
        /// This counts only the hits held in this list, unlike the service's TotalMatching, which
        /// counts every match, including those beyond the page of hits returned.
        /// </summary>
        public int TotalMatching
        {
            get { return Count; }
        }
    }

    public class Client : IClient
    {
        private readonly List<object> index = new List<object>();

        public void Index(params object[] objects)
        {
            index.AddRange(objects);
        }

        public IMultiSearch<TResult> MultiSearch<TResult>()
        {
            return new MultiSearch<TResult>(index);
        }
    }

    internal class TypeSearch<T> : ITypeSearch<T>
    {
        public TypeSearch(IEnumerable<T> hits)
        {
            Hits = hits;
        }

        public IEnumerable<T> Hits { get; }
    }

    internal class MultiSearch<TResult> : IMultiSearch<TResult>
    {
        private readonly List<object> index;
        private readonly List<Func<SearchResults<TResult>>> searches = new List<Func<SearchResults<TResult>>>();

        public MultiSearch(List<object> index)
        {
            this.index = index;
        }

        public IMultiSearch<TResult> Search<TSource, TProjection>(Language language, Func<ITypeSearch<TSource>, ISearch<TProjection>> searchFunction)
        {
            searches.Add(() => new SearchResults<TResult>(searchFunction(new TypeSearch<TSource>(index.OfType<TSource>())).Hits.Cast<TResult>()));
            return this;
        }

        public IEnumerable<SearchResults<TResult>> GetResult()
        {
            return searches.Select(search => search()).ToList();
        }
    }
}
