using System;
namespace org.gartenix.asndt.renravex.error
{
    public class AsnRuntimeException : Exception
    {
        /// <summary>
        /// Path to the failing component, appended to Message when set.
        /// </summary>
        private String _componentsPath;
        
        public AsnRuntimeException()
        {
        }
        
        public AsnRuntimeException(String message) : base(message)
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
        /// Example: message "bad" with path "a.b" reads "bad (a.b)".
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
