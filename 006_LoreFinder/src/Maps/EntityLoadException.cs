/*
 * Exception type whose name-taking constructors fold an optional name into the message before
 * handing it to the base Exception, with or without an inner exception.
 */
using System;

namespace LoreFinder.Maps
{
    public class EntityLoadException : Exception
    {
        // Constructor without message
        public EntityLoadException()
            : base()
        {
        }

        // Constructor with message
        public EntityLoadException(string message)
            : base(message)
        {
        }

        // Constructor with inner exception
        public EntityLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public EntityLoadException(string message, string name)
            : base(AddNameToMessage(message, name))
        {
        }

        public EntityLoadException(string message, Exception innerException, string name)
            : base(AddNameToMessage(message, name), innerException)
        {
        }

        private static string AddNameToMessage(string message, string name)
        {
            // When IsNullOrEmpty reports true for the name, the message is returned unchanged.
            if (!name.IsNullOrEmpty())
            {
                // Keeps punctuation single: "Bad data" with name "door" becomes "Bad data. Name
                // was 'door'.", while "Bad data." only gains a space before the name clause.
                if (!message.EndsWith(".")) 
                    message += ". Name was '" + name + "'.";
                else 
                    message += " Name was '" + name + "'.";
            }
            return message;
        }
    }
}
