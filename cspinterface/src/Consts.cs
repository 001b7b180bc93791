/*
 * Defines string identifiers for error codes grouped by service, one RSA constant, and a helper
 * that converts ErrorIcon values to and from single-byte codes. The error-code strings are plain
 * constants with no lookup of their own. ErrorLibary's two methods are inverses for the four known
 * icon values, and both fall back to Error for anything else. SessionErrorInfo is a shared
 * user-facing message for an expired session.
 */
using cspinterface.Base;

namespace cspinterface
{
    using System;

    /// <summary>
    /// Only const members, so their values are compiled into every assembly that references them;
    /// changing a value requires rebuilding those callers.
    /// </summary>
    public class Consts
    {
        #region 常量定义

        /// <summary>
        /// Stored as text; nothing here converts it, so callers handle its encoding themselves.
        /// </summary>
        public const string RSA_E = "AQAB";

        #endregion

        #region 错误代码与信息定义

        #region 管理信息中心服务错误码
        /// <summary>
        /// Each value equals its constant's own name, so a code logged as text maps straight back
        /// to the constant; the CIA infix keeps these apart from groups that reuse the same
        /// trailing numbers, such as 90000.
        /// </summary>
        public const string SysManage_Authentication_CIA_20119 = "SysManage_Authentication_CIA_20119";
        public const string SysManage_Authentication_CIA_20129 = "SysManage_Authentication_CIA_20129";
        public const string SysManage_Authentication_CIA_25003 = "SysManage_Authentication_CIA_25003";
        public const string SysManage_Authentication_CIA_25004 = "SysManage_Authentication_CIA_25004";
        public const string SysManage_Authentication_CIA_25019 = "SysManage_Authentication_CIA_25019";
        public const string SysManage_Authentication_CIA_25020 = "SysManage_Authentication_CIA_25020";
        public const string SysManage_Authentication_CIA_25021 = "SysManage_Authentication_CIA_25021";
        public const string SysManage_Authentication_CIA_25032 = "SysManage_Authentication_CIA_25032";
        public const string SysManage_Authentication_CIA_20024 = "SysManage_Authentication_CIA_20024";
        public const string SysManage_Authentication_CIA_90000 = "SysManage_Authentication_CIA_90000";
        #endregion

        #region 云应用服务错误码
        /// <summary>
        /// Cloud codes are not contiguous (01001 to 01005, then 01009, 01014 and so on); 90000 also
        /// occurs in the CIA group and is kept distinct only by the Cloud infix.
        /// </summary>
        public const string SysManage_Authentication_Cloud_01001 = "SysManage_Authentication_Cloud_01001";
        public const string SysManage_Authentication_Cloud_01002 = "SysManage_Authentication_Cloud_01002";
        public const string SysManage_Authentication_Cloud_01003 = "SysManage_Authentication_Cloud_01003";
        public const string SysManage_Authentication_Cloud_01004 = "SysManage_Authentication_Cloud_01004";
        public const string SysManage_Authentication_Cloud_01005 = "SysManage_Authentication_Cloud_01005";
        public const string SysManage_Authentication_Cloud_01009 = "SysManage_Authentication_Cloud_01009";
        public const string SysManage_Authentication_Cloud_01014 = "SysManage_Authentication_Cloud_01014";
        public const string SysManage_Authentication_Cloud_01015 = "SysManage_Authentication_Cloud_01015";
        public const string SysManage_Authentication_Cloud_01016 = "SysManage_Authentication_Cloud_01016";
        public const string SysManage_Authentication_Cloud_01017 = "SysManage_Authentication_Cloud_01017";
        public const string SysManage_Authentication_Cloud_01018 = "SysManage_Authentication_Cloud_01018";
        public const string SysManage_Authentication_Cloud_01019 = "SysManage_Authentication_Cloud_01019";
        public const string SysManage_Authentication_Cloud_01020 = "SysManage_Authentication_Cloud_01020";
        public const string SysManage_Authentication_Cloud_01022 = "SysManage_Authentication_Cloud_01022";
        public const string SysManage_Authentication_Cloud_01028 = "SysManage_Authentication_Cloud_01028";
        public const string SysManage_Authentication_Cloud_01030 = "SysManage_Authentication_Cloud_01030";
        public const string SysManage_Authentication_Cloud_04001 = "SysManage_Authentication_Cloud_04001";
        public const string SysManage_Authentication_Cloud_04005 = "SysManage_Authentication_Cloud_04005";
        public const string SysManage_Authentication_Cloud_04009 = "SysManage_Authentication_Cloud_04009";
        public const string SysManage_Authentication_Cloud_05001 = "SysManage_Authentication_Cloud_05001";
        public const string SysManage_Authentication_Cloud_05002 = "SysManage_Authentication_Cloud_05002";
        public const string SysManage_Authentication_Cloud_90000 = "SysManage_Authentication_Cloud_90000";
        #endregion

        #region PC终端认证服务错误码
        /// <summary>
        /// PC terminal codes run from 01001 to 01019 without gaps and carry no group infix, so each
        /// differs from the Cloud code with the same number only by that missing infix.
        /// </summary>
        public const string SysManage_Authentication_01001 = "SysManage_Authentication_01001";
        public const string SysManage_Authentication_01002 = "SysManage_Authentication_01002";
        public const string SysManage_Authentication_01003 = "SysManage_Authentication_01003";
        public const string SysManage_Authentication_01004 = "SysManage_Authentication_01004";
        public const string SysManage_Authentication_01005 = "SysManage_Authentication_01005";
        public const string SysManage_Authentication_01006 = "SysManage_Authentication_01006";
        public const string SysManage_Authentication_01007 = "SysManage_Authentication_01007";
        public const string SysManage_Authentication_01008 = "SysManage_Authentication_01008";
        public const string SysManage_Authentication_01009 = "SysManage_Authentication_01009";
        public const string SysManage_Authentication_01010 = "SysManage_Authentication_01010";
        public const string SysManage_Authentication_01011 = "SysManage_Authentication_01011";
        public const string SysManage_Authentication_01012 = "SysManage_Authentication_01012";
        public const string SysManage_Authentication_01013 = "SysManage_Authentication_01013";
        public const string SysManage_Authentication_01014 = "SysManage_Authentication_01014";
        public const string SysManage_Authentication_01015 = "SysManage_Authentication_01015";
        public const string SysManage_Authentication_01016 = "SysManage_Authentication_01016";
        public const string SysManage_Authentication_01017 = "SysManage_Authentication_01017";
        public const string SysManage_Authentication_01018 = "SysManage_Authentication_01018";
        public const string SysManage_Authentication_01019 = "SysManage_Authentication_01019";
        #endregion

        #region POS终端认证服务错误码
        /// <summary>
        /// The PosAuthentication prefix keeps codes 01001 to 01005 from equalling the PC or mobile
        /// strings with the same numbers.
        /// </summary>
        public const string SysManage_PosAuthentication_01001 = "SysManage_PosAuthentication_01001";
        public const string SysManage_PosAuthentication_01002 = "SysManage_PosAuthentication_01002";
        public const string SysManage_PosAuthentication_01003 = "SysManage_PosAuthentication_01003";
        public const string SysManage_PosAuthentication_01004 = "SysManage_PosAuthentication_01004";
        public const string SysManage_PosAuthentication_01005 = "SysManage_PosAuthentication_01005";
        #endregion

        #region 移动终端认证服务错误码
        /// <summary>
        /// Mobile codes 01001 to 01006 equal their names, unlike the BizSrv constants below, whose
        /// values add a SysManage_ prefix to a shorter name.
        /// </summary>
        public const string SysManage_MBAuthentication_01001 = "SysManage_MBAuthentication_01001";
        public const string SysManage_MBAuthentication_01002 = "SysManage_MBAuthentication_01002";
        public const string SysManage_MBAuthentication_01003 = "SysManage_MBAuthentication_01003";
        public const string SysManage_MBAuthentication_01004 = "SysManage_MBAuthentication_01004";
        public const string SysManage_MBAuthentication_01005 = "SysManage_MBAuthentication_01005";
        public const string SysManage_MBAuthentication_01006 = "SysManage_MBAuthentication_01006";
        #endregion

        #region 业务代理服务接口错误码
        //登录、校验获取token
        public const string BizSrv_00001 = "SysManage_BizSrv_00001";
        //代理服务处理异常（非业务平台报错信息）
        public const string BizSrv_00002 = "SysManage_BizSrv_00002";
        //远程调用异常（非业务平台报错信息）
        public const string BizSrv_00003 = "SysManage_BizSrv_00003";
        //更换token
        public const string BizSrv_00004 = "SysManage_BizSrv_00004";
        //根据白名单标志判断是否进行白名单校验
        public const string BizSrv_00009 = "SysManage_BizSrv_00009";
        //返回响应数据，按照业务平台格式封装
        public const string BizSrv_00010 = "SysManage_BizSrv_00010";
        //第三方平台调用，获取业务平台主机的IP地址
        public const string BizSrv_00011 = "SysManage_BizSrv_00011";
        #endregion


        #endregion
    }
}

namespace cspinterface.Base
{
    using System;

    /// <summary>
    /// 错误处理库
    /// </summary>
    [Serializable]
    public class ErrorLibary
    {
        /// <summary>
        /// Maps Information to 0, Warning to 1, Error to 2 and FatalError to 3; any other value,
        /// such as an integer cast to ErrorIcon, falls through to 2, the same code as Error.
        /// </summary>
        public static byte GetErrorIconValue(ErrorIcon ei)
        {
            if (ei==ErrorIcon.Error)
            {
                return 2;
            }
            else if (ei == ErrorIcon.FatalError)
            {
                return 3;
            }
            else if (ei == ErrorIcon.Warning)
            {
                return 1;
            }
            else if (ei == ErrorIcon.Information)
            {
                return 0;
            }
            
            return 2;
        }

        /// <summary>
        /// Inverse of GetErrorIconValue for bytes 0 to 3; any other byte, e.g. 7, becomes Error, so
        /// a round trip through both methods turns an unknown code into 2.
        /// </summary>
        public static ErrorIcon GetErrorIconEnumValue(byte errorIconCode)
        {
            if (errorIconCode == 2)
            {
                return ErrorIcon.Error;
            }
            else if (errorIconCode == 3)
            {
                return ErrorIcon.FatalError;
            }
            else if (errorIconCode == 1)
            {
                return ErrorIcon.Warning;
            }
            else if (errorIconCode == 0)
            {
                return ErrorIcon.Information;
            }

            return ErrorIcon.Error;
        }

        /// <summary>
        /// Public, static and not readonly, so any caller can replace this message for the whole
        /// process; the text tells the user that after a long idle period they must log in again.
        /// </summary>
        public static String SessionErrorInfo = "长时间未操作，请重新登录!";
    }
}
