/*
 * Saves three pages to an in-memory repository registered with the service locator, two of them
 * language versions of reference 1, then indexes them with an unsaved draft and two products. It
 * runs one multi-search with a page sub-search and a product sub-search. Result sets are read back
 * by the position of their Search call: 0 for pages and 1 for products.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Find;
using EPiServer.Find.Cms;
using EPiServer.ServiceLocation;
using System;
using System.Collections.Generic;
using WelviRa.DynamicMultiSearch;

Page home = new Page(new ContentReference(1), "en", "Home"), homeSv = new Page(new ContentReference(1), "sv", "Hem");
Page about = new Page(new ContentReference(2), "en", "About"), draft = new Page(new ContentReference(3), "en", "Draft");
ContentRepository repository = new ContentRepository();
repository.Save(home);
repository.Save(homeSv);
repository.Save(about);
ServiceLocator.Current.Register<IContentRepository>(repository);

Client client = new Client();
client.Index(home, new Product("Chair"), homeSv, draft, about, new Product("Table"));

IEnumerable<SearchResults<object>> result = client.DynamicMultiSearch()
    .Search<Page>(new Language("en"), s => s.Select(x => (object)new ContentInLanguageReference(x)))
    .Search<Product>(s => s)
    .GetResult();

DynamicSearchResult<Page> pages = result.GetResultSet<Page>(0);
// Pages print through their record ToString, for example Page { ContentLink = 1, Language = en,
// Name = Home }, because ContentReference prints only its ID.
Console.WriteLine($"{pages.SearchResult.TotalMatching} page hits: {string.Join(", ", pages)}");
DynamicSearchResult<Product> products = result.GetResultSet<Product>(1);
Console.WriteLine($"{products.SearchResult.TotalMatching} product hits: {string.Join(", ", products)}");

record Page(ContentReference ContentLink, string Language, string Name) : IContent;

record Product(string Name);
