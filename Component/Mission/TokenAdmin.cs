using System;

namespace Component.Mission
{
    /// <summary>
    /// A command of the .fly language: its id, keyword and number of arguments.
    /// </summary>
    public sealed record Token(byte Id, string KeyName, int ArgCount);

    /// <summary>
    /// The token table of the .fly language.
    /// </summary>
    public class TokenAdmin
    {
        private readonly Token[] _tokens =
        {
            new Token(1, "TAKEOFF", 1),
            new Token(2, "GOTO", 4),
            new Token(3, "HOVER", 1),
            new Token(4, "LAND", 0),
            new Token(5, "RTL", 0),
        };

        /// <summary>
        /// The token with this id, or null.
        /// </summary>
        public Token Get(int id) => Array.Find(_tokens, t => t.Id == id);

        /// <summary>
        /// The token with this keyword in any case, or null.
        /// </summary>
        public Token Find(string keyName) =>
            Array.Find(_tokens, t => string.Equals(t.KeyName, keyName, StringComparison.OrdinalIgnoreCase));
    }
}
