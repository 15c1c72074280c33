// Stand-in for the MatthiWare.CommandLine package, which no registry here serves:
// only the members that PUpload calls, parsing options of the form {prefix}{name}{postfix}{value}.
using MatthiWare.CommandLine.Core.Attributes;
using System;
using System.Reflection;

namespace MatthiWare.CommandLine
{
    /// <summary>
    /// Parses each argument of the form prefix, name, postfix, value by setting the string value on
    /// every property whose NameAttribute short name matches, and skips any argument lacking the
    /// prefix or postfix.
    /// </summary>
    public class CommandLineParserOptions
    {
        public string PrefixShortOption { get; set; }
        public string PostfixOption { get; set; }
    }

    public class ParserResult<TOption>
    {
        public TOption Result { get; set; }
    }

    public class CommandLineParser<TOption> where TOption : new()
    {
        private readonly CommandLineParserOptions _options;

        public CommandLineParser(CommandLineParserOptions options)
        {
            _options = options;
        }

        public ParserResult<TOption> Parse(string[] args)
        {
            var result = new TOption();
            foreach (var arg in args)
            {
                int postfix = arg.IndexOf(_options.PostfixOption, StringComparison.Ordinal);
                if (!arg.StartsWith(_options.PrefixShortOption, StringComparison.Ordinal) || postfix < 0)
                {
                    continue;
                }
                string name = arg.Substring(_options.PrefixShortOption.Length, postfix - _options.PrefixShortOption.Length);
                foreach (var property in typeof(TOption).GetProperties())
                {
                    if (property.GetCustomAttribute<NameAttribute>()?.ShortName == name)
                    {
                        property.SetValue(result, arg.Substring(postfix + _options.PostfixOption.Length));
                    }
                }
            }
            return new ParserResult<TOption> { Result = result };
        }
    }
}

namespace MatthiWare.CommandLine.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NameAttribute : Attribute
    {
        public NameAttribute(string shortName)
        {
            ShortName = shortName;
        }

        public string ShortName { get; }
    }
}
