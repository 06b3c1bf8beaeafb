/*
 * Base exception for the converter errors here. It carries an optional components path that
 * Message appends after the base text.
 */
using System;
namespace org.gartenix.asndt.renravex.error
{
    public class AsnRuntimeException : Exception
    {
        private String _componentsPath;
        
        public AsnRuntimeException()
        {
        }
        
        public AsnRuntimeException(String message) : base(message)
        {
        }
        
        /// <summary>
        /// Keeps the cause inside as the inner exception.
        /// </summary>
        public AsnRuntimeException(String message, Exception cause) : base(message, cause)
        {
        }
        
        public AsnRuntimeException(Exception cause) : base(cause.Message, cause)
        {
        }
        
        /// <summary>
        /// Formats with String.Format, which throws FormatException on a bad format string. A call
        /// with a string and an Exception binds to the message-and-cause constructor, not to this
        /// one.
        /// </summary>
        public AsnRuntimeException(String format, params Object[] args) : base(String.Format(format, args))
        {
        }
        
        public String ComponentsPath
        {
            set
            {
                this._componentsPath = value;
            }            
            get
            {
                return _componentsPath;
            }
        }
        
        /// <summary>
        /// Example: base message "Invalid tag 5" with ComponentsPath "x" reads "Invalid tag 5 (x)";
        /// with a null path the base text is returned unchanged.
        /// </summary>
        public override string Message
        {
            get
            {
                String msg = base.Message;
                if (ComponentsPath == null)
                {
                    return msg;
                }
                return msg + " (" + ComponentsPath + ")";
            }
        }
    }
}
