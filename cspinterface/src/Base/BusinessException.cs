using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Web;
#if Framework_NF
using System.Web.Script.Serialization;
#else
#endif

namespace cspinterface.Base {
    /// <summary>
    /// 业务异常
    /// </summary>
    [Serializable]
    public class BusinessException : Exception {
        private IList<BusinessException> businessExceptions;

        /// <summary>
        /// 业务异常列表
        /// </summary>
        public IList<BusinessException> BusinessExceptions {
            get {
                if(businessExceptions == null) {
                    businessExceptions = new List<BusinessException>();
                }

                return businessExceptions;
            }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public ErrorIcon ErrorIcon {
            get {
                if(this.Data.Contains("erroricon")) {
                    return ErrorLibary.GetErrorIconEnumValue((byte)this.Data["erroricon"]);
                }

                return ErrorIcon.Error;
            }
            set {
                if(this.Data.Contains("erroricon")) {
                    this.Data["erroricon"] = ErrorLibary.GetErrorIconValue(value);
                    return;
                }

                this.Data.Add("erroricon", ErrorLibary.GetErrorIconValue(value));
            }
        }

        /// <summary>
        /// 错误码，不会替换
        /// </summary>
        public string ErrorCode {
            get {
                if(this.Data.Contains("errorCode")) {
                    return (string)this.Data["errorCode"];
                }

                return null;
            }
            set {
                if(this.Data.Contains("errorCode")) {
                    this.Data["errorCode"] = value;

                    return;
                }

                if(value != null) {
                    this.Data.Add("errorCode", value);
                }
            }
        }

        /// <summary>
        /// 详细信息
        /// </summary>
        public string DetailMessage {
            get {
                if(this.Data.Contains("detailMessage")) {
                    return (string)this.Data["detailMessage"];
                }

                return null;
            }
            set {
                if(this.Data.Contains("detailMessage")) {
                    this.Data["detailMessage"] = value;

                    return;
                }

                if(value != null) {
                    this.Data.Add("detailMessage", value);
                }
            }
        }
        //错误属性名
		//引起错误的关联标签
        public string UserFieldName {
            get {
                if(this.Data.Contains("userFieldName")) {
                    return (string)this.Data["userFieldName"];
                }

                return null;
            }
            set {
                if(this.Data.Contains("userFieldName")) {
                    this.Data["userFieldName"] = value;

                    return;
                }

                if(value != null) {
                    this.Data.Add("userFieldName", value);
                }
            }
        }
        //错误属性名值
		//引起错误的关联标签的当前项目
        public string OperatingValue {
            get {
                if(this.Data.Contains("operatingValue")) {
                    return (string)this.Data["operatingValue"];
                }

                return null;
            }
            set {
                if(this.Data.Contains("operatingValue")) {
                    this.Data["operatingValue"] = value;

                    return;
                }

                if(value != null) {
                    this.Data.Add("operatingValue", value);
                }
            }
        }
        //参数变量 包含在中括号内的参数按顺序替代
        public IList<string> Variables {
            get {
                if(this.Data.Contains("variables")) {
                    return (IList<string>)this.Data["variables"];
                }

                return null;
            }
            set {
                if(this.Data.Contains("variables")) {
                    this.Data["variables"] = value;

                    return;
                }

                if(value != null) {
                    this.Data.Add("variables", value);
                }
            }
        }

        /// <summary>
        /// 创建业务异常
        /// </summary>
        public BusinessException()
            : base() {
        }

        /// <summary>
        /// 创建业务异常
        /// </summary>
        /// <param name="errorCode">错误码</param>
        public BusinessException(string errorCode) {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// 创建业务异常
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="operatingValue">错误属性名值</param>
        public BusinessException(string errorCode, string operatingValue) {
            ErrorCode = errorCode;

            OperatingValue = operatingValue;
        }

        /// <summary>
        /// 创建业务异常
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="message">消息</param>
        /// <param name="detailMessage">详细信息</param>
        /// <param name="e">内部异常</param>
        public BusinessException(string errorCode, string message, string detailMessage, Exception e)
            : base(message, e) {
            ErrorCode = errorCode;

            DetailMessage = detailMessage;
        }

        /// <summary>
        /// 创建业务异常
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="detailMessage">详细信息</param>
        /// <param name="operatingValue">错误属性名值</param>
        /// <param name="userFieldName">用户字段名</param>
        public BusinessException(string errorCode, string detailMessage, string operatingValue, string userFieldName) {
            ErrorCode = errorCode;

            OperatingValue = operatingValue;

            UserFieldName = userFieldName;

            DetailMessage = detailMessage;
        }

        /// <summary>
        /// 创建业务异常
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="e">内部异常</param>
        public BusinessException(string message, Exception e)
            : base(message, e) {
        }

        /// <summary>
        /// 创建业务异常
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="errorCode">错误码</param>
        /// <param name="e">内部异常</param>
        public BusinessException(string message, string errorCode, Exception e)
            : base(message, e) {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// 创建业务异常
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="message">消息</param>
        /// <param name="detailMessage">详细信息</param>
        /// <param name="e">内部异常</param>
        /// <param name="userFieldName">用户字段名</param>
        /// <param name="operatingValue">当前查询项目</param>
        public BusinessException(string errorCode, string message, string detailMessage, Exception e, string userFieldName, string operatingValue)
            : base(message, e) {
            ErrorCode = errorCode;

            DetailMessage = detailMessage;

            UserFieldName = userFieldName;

            OperatingValue = operatingValue;
        }

        /// <summary>
        /// 创建业务异常
        /// </summary>
        /// <param name="info">序列化</param>
        /// <param name="context">上下文</param>
        protected BusinessException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
    }
}
