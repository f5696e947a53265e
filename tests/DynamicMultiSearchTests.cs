/*
 * Runs the dynamic multi-search against the in-memory stubs and checks three outcomes. Content
 * references in page hits come back as pages in hit order, each in its own language. A reference
 * the repository lacks is dropped with a warning. Hits of other types are cast, and asking for a
 * result set past the last one throws. The tests share the static service locator and the
 * process's standard error.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Find;
using EPiServer.Find.Cms;
using EPiServer.ServiceLocation;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace WelviRa.DynamicMultiSearch.Tests
{
    public class DynamicMultiSearchTests
    {
        /// <summary>
        /// As a record, Page compares by ContentLink and Language, so the assertions match pages by
        /// value, and two pages with reference 1 differ only in language.
        /// </summary>
        private record Page(ContentReference ContentLink, string Language) : IContent;

        private static IEnumerable<SearchResults<object>> SearchPages(ContentRepository repository, params Page[] hits)
        {
            // This replaces any repository an earlier test registered, since
            // ServiceLocator.Current is a single static instance.
            ServiceLocator.Current.Register<IContentRepository>(repository);
            Client client = new Client();
            client.Index(hits);
            return client.DynamicMultiSearch()
                .Search<Page>(new Language("en"), s => s.Select(x => (object)new ContentInLanguageReference(x)))
                .GetResult();
        }

        [Fact]
        public void ContentComesBackInHitOrderEachInItsLanguage()
        {
            Page first = new Page(new ContentReference(1), "en"), firstSv = new Page(new ContentReference(1), "sv"), second = new Page(new ContentReference(2), "en");
            ContentRepository repository = new ContentRepository();
            // Pages are saved in the reverse of the hit order, so the expected order can only come
            // from the hits and not from the repository.
            repository.Save(second);
            repository.Save(firstSv);
            repository.Save(first);

            DynamicSearchResult<Page> result = SearchPages(repository, first, firstSv, second).GetResultSet<Page>(0);

            Assert.Equal(new[] { first, firstSv, second }, result);
            Assert.Equal(3, result.SearchResult.TotalMatching);
        }

        [Fact]
        public void MissingContentIsSkippedWithAWarning()
        {
            Page saved = new Page(new ContentReference(1), "en");
            ContentRepository repository = new ContentRepository();
            repository.Save(saved);
            StringWriter error = new StringWriter();
            // The stub logger writes to Console.Error, so this redirect lets the warning text be
            // checked; it stays in place for the rest of the process.
            Console.SetError(error);

            // Reference 9 in Swedish was never saved, so the repository returns nothing for it.
            DynamicSearchResult<Page> result = SearchPages(repository, saved, new Page(new ContentReference(9), "sv")).GetResultSet<Page>(0);

            Assert.Equal(new[] { saved }, result);
            Assert.Contains("reference \"9\" in language \"sv\"", error.ToString());
        }

        [Fact]
        public void OtherTypesAreCastAndAnIndexPastTheLastSetThrows()
        {
            Client client = new Client();
            // The Page sub-search finds none of these, and the string sub-search gets "a" and "b"
            // in index order; 5 matches neither type.
            client.Index("a", 5, "b");

            IEnumerable<SearchResults<object>> result = client.DynamicMultiSearch()
                .Search<Page>(new Language("en"), s => s)
                .Search<string>(s => s)
                .GetResult();

            Assert.Equal(new[] { "a", "b" }, result.GetResultSet<string>(1));
            // Only sets 0 and 1 exist, so index 2 is past the last one.
            Assert.Throws<InvalidOperationException>(() => result.GetResultSet<string>(2));
        }
    }
}
