/*
 * Stand-in for the CMS: its content, references to it, a content repository that keeps saved
 * content in memory, a service locator with one registered instance a type, and a logger that
 * writes each line to standard error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Core;

namespace EPiServer.Core
{
    public interface IContent
    {
        ContentReference ContentLink { get; }

        string Language { get; }
    }

    public record ContentReference(int ID)
    {
        public override string ToString()
        {
            return ID.ToString();
        }
    }

    public record LanguageSelector(string Language);
}

namespace EPiServer.Find.Cms
{
    public record ContentInLanguageReference
    {
        public ContentInLanguageReference(IContent content)
        {
            ContentLink = content.ContentLink;
            Language = content.Language;
        }

        public ContentReference ContentLink { get; }

        public string Language { get; }
    }
}

namespace EPiServer
{
    public interface IContentRepository
    {
        IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, LanguageSelector selector);
    }

    public class ContentRepository : IContentRepository
    {
        private readonly List<IContent> contents = new List<IContent>();

        /// <summary>
        /// Unlike the CMS repository, whose Save also takes a save action and returns a content
        /// reference, this stub only appends the item, so saving the same content twice keeps both
        /// copies and GetItems returns both.
        /// </summary>
        public void Save(IContent content)
        {
            contents.Add(content);
        }

        public IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, LanguageSelector selector)
        {
            return contents.Where(x => x.Language == selector.Language && contentLinks.Contains(x.ContentLink)).ToList();
        }
    }
}

namespace EPiServer.ServiceLocation
{
    public class ServiceLocator
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static ServiceLocator Current { get; } = new ServiceLocator();

        public void Register<T>(T instance)
        {
            instances[typeof(T)] = instance;
        }

        public T GetInstance<T>()
        {
            return (T)instances[typeof(T)];
        }
    }
}

namespace EPiServer.Logging
{
    public interface ILogger
    {
        void Warning(string format, params object[] args);
    }

    public static class LogManager
    {
        public static ILogger GetLogger()
        {
            return new ErrorLogger();
        }

        private class ErrorLogger : ILogger
        {
            public void Warning(string format, params object[] args)
            {
                Console.Error.WriteLine(format, args);
            }
        }
    }
}
