/*
 * Stand-in for the maker's app framework, URI request part (the library is not available).
 * UriHandler picks the factory bound to the URI's host and asks it for the handler of the URI's
 * scheme. UriPathHandler<T> calls the method of T whose [UriPathInvoke] template matches the path,
 * each <name> segment of the template giving the parameter of that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Torritix.Asimov.FrameworkCore.RequestHandler
{
    public interface IUriPathHandler
    {
        void Handle(Uri uri);
    }

    public interface IUriPathHandlerFactory
    {
        IUriPathHandler GetUriPathHandler(string schema);
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class UriPathInvokeAttribute : Attribute
    {
        public UriPathInvokeAttribute(string pathTemplate)
        {
            PathTemplate = pathTemplate;
        }

        public string PathTemplate { get; }
    }

    public class UriHandler
    {
        private readonly Dictionary<string, IUriPathHandlerFactory> _bindings = new Dictionary<string, IUriPathHandlerFactory>(StringComparer.OrdinalIgnoreCase);

        public void AddBinding(string hostName, IUriPathHandlerFactory factory)
        {
            _bindings[hostName] = factory;
        }

        public void Handle(Uri uri)
        {
            IUriPathHandlerFactory factory;
            if (!_bindings.TryGetValue(uri.Host, out factory))
            {
                throw new ArgumentException("No handler is bound to host '" + uri.Host + "' of '" + uri + "'.");
            }
            factory.GetUriPathHandler(uri.Scheme).Handle(uri);
        }
    }

    public class UriPathHandler<T> : IUriPathHandler where T : new()
    {
        public void Handle(Uri uri)
        {
            foreach (MethodInfo method in typeof(T).GetMethods())
            {
                var invoke = (UriPathInvokeAttribute)Attribute.GetCustomAttribute(method, typeof(UriPathInvokeAttribute));
                if (invoke == null)
                {
                    continue;
                }
                string pattern = "^" + Regex.Replace(Regex.Escape(invoke.PathTemplate), "<(\\w+)>", "(?<$1>[^/]+)") + "/?$";
                Match match = Regex.Match(uri.AbsolutePath, pattern, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    method.Invoke(new T(), method.GetParameters().Select(p => (object)Uri.UnescapeDataString(match.Groups[p.Name].Value)).ToArray());
                    return;
                }
            }
            throw new ArgumentException("No method of '" + typeof(T).FullName + "' matches the path '" + uri.AbsolutePath + "' of '" + uri + "'.");
        }
    }
}
