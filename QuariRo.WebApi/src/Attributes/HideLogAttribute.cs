/*
 * Pairs a request path with regexes built from the given parameter names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariRo.WebApi.Attributes
{
    public class HideLogAttribute : Attribute
    {
        public string BindPath;

        public List<string> Patterns;

        public HideLogAttribute(string bindPath, params string[] parameters)
        {
            BindPath = bindPath;
            // Each pattern is case-insensitive: an optional '&', then name=, then any run of
            // characters except '&', '|' and '$'.
            Patterns = parameters.Select(a => "(?i)&{0,1}" + a + "=[^&|$]*").ToList();
        }
    }
}
