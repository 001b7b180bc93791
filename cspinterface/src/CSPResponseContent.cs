/*
 * Holds one parsed reply: the raw body text, the Hashtable deserialised from it, a success flag
 * and an error code, all set once by the constructor and exposed through getters only.
 */
using System.Collections;

namespace cspinterface
{
    public class CSPResponseContent
    {
        private string _strResult = string.Empty;
        /// <summary>
        /// Holds whatever the constructor receives; CSPRequest passes the result of
        /// CloudAppUtility.Deserialize.
        /// </summary>
        private Hashtable _hbResult;
        public string StrResult
        {
            get { return _strResult; }
        }

        public Hashtable HbResult
        {
            get { return _hbResult; }
        }

        private bool _isSuccess;
        public bool IsSuccess
        {
            get { return _isSuccess; }
        }

        private string _errorCode = string.Empty;
        public string ErrorCode
        {
            get { return _errorCode; }
        }

        public CSPResponseContent(string result, Hashtable hb, bool isSuccess, string errorCode)
        {
            _strResult = result;
            _hbResult = hb;
            _errorCode = errorCode;
            _isSuccess = isSuccess;
        }
    }
}
