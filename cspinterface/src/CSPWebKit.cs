/*
 * Wraps the HTTP endpoints of a cloud account and organisation service. Most public methods fill a
 * CSPRequestContent with an endpoint name, an HTTP verb, a relative URL and query or post fields.
 * They run it through CSPRequest and turn the decoded response map into a DTO or a string.
 * Failures are reported in the return value rather than thrown: a false "result" copies the
 * server's errorCode and maps known codes to a fixed description, and a caught exception becomes
 * ErrCode "5000" carrying the exception message, or an empty or null string for string-returning
 * methods. Registration with org joining builds its own form POST with HttpWebRequest, purchase
 * and activation URLs are assembled from configuration, and ReadLicense decrypts a license file
 * found through the registry while sharing a static lock with the lazily built app list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using cspinterface.Base;
using cspinterface.DTO;
using Microsoft.Win32;

namespace cspinterface
{
    /// <summary>
    /// Instances carry no per-call state; the only instance member is LicenseFileLastWriteTime,
    /// while the app list cache and its lock object are static and therefore shared by every
    /// instance in the process.
    /// </summary>
    public class CSPWebKit
    {
        /// <summary>
        /// Authenticates an identify/password pair against the service and returns a CloudUserDTO.
        /// On success UserID and AccessToken come from the response and Identify echoes the
        /// argument; on a rejected login ErrCode and ErrDesc are filled and logged. Every path
        /// returns a DTO, so callers must test IsSuccess instead of catching exceptions.
        /// </summary>
        public CloudUserDTO GetCloudUserInfoByPassword(string identify, string password, bool isMd5)
        {
            #region 调用云接口判断用户是否存在

            // The endpoint name given to CSPRequestContent differs from the URL path below; both
            // are set independently, so renaming one does not change the other.
            var cspRequestContent = new CSPRequestContent("GetCloudUserInfoByPassword");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/internal_api/client_authentication_with_userInfo";

            cspRequestContent.UrlDataDic.Add("client_id", string.Empty);
            cspRequestContent.UrlDataDic.Add("client_secret", string.Empty);
            cspRequestContent.UrlDataDic.Add("auth_username", identify);
            cspRequestContent.UrlDataDic.Add("needOrgLists", "0");
            // endpoint_id is the local clock formatted to a 14-digit
            // year-month-day-hour-minute-second string with a 24-hour hour, so two logins started
            // in the same second send the same value.
            cspRequestContent.UrlDataDic.Add("endpoint_id", DateTime.Now.ToString("yyyyMMddHHmmss"));
            // When isMd5 is false the plain password is hashed with CloudAppUtility.GetMD5 and
            // lowercased; when true the argument is sent unchanged, so the caller must already
            // hold the hashed form in the same case.
            cspRequestContent.UrlDataDic.Add("password", isMd5 ? password : CloudAppUtility.GetMD5(password).ToLower());

            CloudUserDTO result = new CloudUserDTO();

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                // The flag is compared through its string form after lowercasing, so a boolean
                // true or the text "True" both count as success, while "1" or any other value
                // counts as failure. A null value throws on ToString and is handled by the catch
                // block below.
                result.IsSuccess = response.HbResult["auth_result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    result.UserID = response.HbResult["user_id"].ToString();
                    result.Identify = identify;
                    result.AccessToken = response.HbResult["access_token"].ToString();
                }
                else
                {
                    // Only the failure branch reads errorCode; on success the key is not required
                    // to be present in the response.
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    // Each known error code gets a fixed description; any code not listed,
                    // including an empty one, falls to the generic default text.
                    switch (result.ErrCode)
                    {
                        case "10003":
                            result.ErrDesc = "参数超出最大长度";
                            break;
                        case "20119":
                            result.ErrDesc = "没有对应的云账号";
                            break;
                        case "20129":
                            result.ErrDesc = "登录密码错误";
                            break;
                        case "20024":
                            result.ErrDesc = "输入密码错误次数太多，请稍后再试";
                            break;
                        case "20130":
                            result.ErrDesc = "账号未激活";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    // The log line has the form code==>description, so a rejected login with code
                    // 20129 logs "20129==>" followed by its mapped text.
                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                // Any exception from building, sending or reading the request ends here, is logged
                // with its stack, and is converted into a failed DTO instead of propagating.
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                // "5000" is the in-band code for a local exception; elsewhere in this class it is
                // also used for an empty result list, so it alone does not prove a network
                // failure.
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Same request, field set and error table as GetCloudUserInfoByPassword, except that
        /// timeout is handed to the CSPRequest constructor. A change to fields or error mapping in
        /// one of the two methods has to be repeated in the other to keep them consistent.
        /// </summary>
        public CloudUserDTO GetCloudUserInfoByPasswordTimeout(string identify, string password, bool isMd5, int timeout)
        {
            #region 调用云接口判断用户是否存在

            var cspRequestContent = new CSPRequestContent("GetCloudUserInfoByPassword");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/internal_api/client_authentication_with_userInfo";

            cspRequestContent.UrlDataDic.Add("client_id", string.Empty);
            cspRequestContent.UrlDataDic.Add("client_secret", string.Empty);
            cspRequestContent.UrlDataDic.Add("auth_username", identify);
            cspRequestContent.UrlDataDic.Add("needOrgLists", "0");
            cspRequestContent.UrlDataDic.Add("endpoint_id", DateTime.Now.ToString("yyyyMMddHHmmss"));
            // Same hashing rule as the non-timeout variant: isMd5 true sends the argument as is,
            // false sends the lowercased GetMD5 digest.
            cspRequestContent.UrlDataDic.Add("password", isMd5 ? password : CloudAppUtility.GetMD5(password).ToLower());

            CloudUserDTO result = new CloudUserDTO();

            // The timeout value is passed through without checks; how it is applied is decided
            // inside CSPRequest.
            var cspRequest = new CSPRequest(cspRequestContent, timeout);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["auth_result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    result.UserID = response.HbResult["user_id"].ToString();
                    result.Identify = identify;
                    result.AccessToken = response.HbResult["access_token"].ToString();
                }
                else
                {
                    // A rejected login fills ErrCode from the response and leaves UserID and
                    // AccessToken unset.
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    switch (result.ErrCode)
                    {
                        case "10003":
                            result.ErrDesc = "参数超出最大长度";
                            break;
                        case "20119":
                            result.ErrDesc = "没有对应的云账号";
                            break;
                        case "20129":
                            result.ErrDesc = "登录密码错误";
                            break;
                        case "20024":
                            result.ErrDesc = "输入密码错误次数太多，请稍后再试";
                            break;
                        case "20130":
                            result.ErrDesc = "账号未激活";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Looks up whether an account exists for an identify. IsSuccess only says the lookup ran;
        /// whether the account exists is in RetResult, which holds the server's "exists" value, and
        /// UserID and Identify are filled only when that value is "1". Callers therefore have to
        /// check both fields.
        /// </summary>
        public CloudUserDTO findUserByIdentify(string identify)
        {
            #region 调用云接口判断用户是否存在

            var cspRequestContent = new CSPRequestContent("GetCloudUserInfoByIdentify");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/internal_api/v1/user/findUserByIdentify";
            // PostDataPre names the group the posted fields are sent under; here userIdentify is
            // posted under "userInfo".
            cspRequestContent.PostDataPre = "userInfo";

            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.PostDataDic.Add("userIdentify", identify);

            CloudUserDTO result = new CloudUserDTO();

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                // This endpoint reports success in "result", not "auth_result" as the login
                // endpoint does.
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    result.RetResult = response.HbResult["exists"].ToString();
                    // Any exists value other than the exact string "1", such as "0" or "true",
                    // leaves UserID empty even though IsSuccess is true.
                    if (result.RetResult.Equals("1"))
                    {
                        result.UserID = response.HbResult["userId"].ToString();
                        result.Identify = identify;
                    }
                }
                else
                {
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    // No code table is kept for this endpoint; every server-side failure gets the
                    // generic description and only ErrCode tells them apart.
                    result.ErrDesc = "错误";

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Asks the service to send a registration code by email or SMS. On success the returned
        /// ResultDTO carries only IsSuccess; the code itself is never returned to the caller.
        /// </summary>
        public ResultDTO SendRegistCode(string identify)
        {
            #region 发送注册码

            CSPRequestContent cspRequestContent;
            // The channel is chosen only by the presence of "@": "user@host" goes to the email
            // endpoint, a digits-only string goes to the mobile endpoint. This check runs before
            // the try block, so a null identify throws to the caller instead of becoming ErrCode
            // 5000.
            if (identify.Contains("@"))
            {
                cspRequestContent = new CSPRequestContent("SendRegistCode");
                cspRequestContent.RequestType = HttpRequestTypeEnum.GET;
                cspRequestContent.RelativeUrl = "/internal_api/v1/emailRegisterCode";

                cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
                cspRequestContent.UrlDataDic.Add("email", identify);
                // emailType and mobileType are both fixed at "1" and sent with the email or mobile
                // value they belong to.
                cspRequestContent.UrlDataDic.Add("emailType", "1");
            }
            else
            {
                cspRequestContent = new CSPRequestContent("SendRegistCode");
                cspRequestContent.RequestType = HttpRequestTypeEnum.GET;
                cspRequestContent.RelativeUrl = "/internal_api/v1/mobileMsg";

                cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
                cspRequestContent.UrlDataDic.Add("mobile", identify);
                cspRequestContent.UrlDataDic.Add("mobileType", "1");
            }

            ResultDTO result = new ResultDTO();

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                // Success is read from "result", the same key used by most endpoints in this
                // class.
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (!result.IsSuccess)
                {
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    // This table partly overlaps the one in RegisterCloudUser; both must be edited
                    // if the server's codes change.
                    switch (result.ErrCode)
                    {
                        case "20203":
                            result.ErrDesc = "组织账户名被占用";
                            break;
                        case "20103":
                            result.ErrDesc = "用户的邮箱已经被占用";
                            break;
                        case "20105":
                            result.ErrDesc = "用户的登录名被占用";
                            break;
                        case "20001":
                            result.ErrDesc = "注册来源不存在";
                            break;
                        case "20010":
                            result.ErrDesc = "注册码无效";
                            break;
                        case "20122":
                            result.ErrDesc = "用户昵称被占用";
                            break;
                        case "20003":
                            result.ErrDesc = "短信发送错误";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Registers a new account by email or mobile with a previously sent code. The password is
        /// always hashed here, with no pre-hashed option as in the login methods. On success UserID
        /// comes from the response and AccessToken is set to an empty string, because this
        /// endpoint's response is not read for a token.
        /// </summary>
        public CloudUserDTO RegisterCloudUser(string identify, string password, string code, string userName)
        {
            #region 调用云接口注册成功

            CSPRequestContent cspRequestContent;
            // As in SendRegistCode, "@" picks the email endpoint and its "entUserInfo" post group;
            // anything else uses the mobile endpoint and the "userInfo" group. The check runs
            // outside the try, so a null identify throws.
            if (identify.Contains("@"))
            {
                cspRequestContent = new CSPRequestContent("RegisterCloudUser");
                cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
                cspRequestContent.RelativeUrl = "/internal_api/v1/orgUser/regEnterUserWithEmailCode";
                cspRequestContent.PostDataPre = "entUserInfo";
                cspRequestContent.PostDataDic.Add("email", identify);
            }
            else
            {
                cspRequestContent = new CSPRequestContent("RegisterCloudUser");
                cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
                cspRequestContent.RelativeUrl = "/internal_api/v1/orgUser/regMemberUserWithMobile";
                cspRequestContent.PostDataPre = "userInfo";

                // Only the mobile branch sends client_id and client_secret; the email branch does
                // not add them.
                cspRequestContent.UrlDataDic.Add("client_id", string.Empty);
                cspRequestContent.UrlDataDic.Add("client_secret", string.Empty);
                cspRequestContent.PostDataDic.Add("mobile", identify);
            }

            // Fields added after the branch are common to both endpoints, so they are added once
            // here instead of in each branch.
            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.PostDataDic.Add("password", CloudAppUtility.GetMD5(password).ToLower());
            cspRequestContent.PostDataDic.Add("name", userName);
            // passwordLevel is always "2" and originCode is sent empty.
            cspRequestContent.PostDataDic.Add("passwordLevel", "2");
            cspRequestContent.PostDataDic.Add("originCode", string.Empty);
            cspRequestContent.PostDataDic.Add("registCode", code);

            CloudUserDTO result = new CloudUserDTO();

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    result.UserID = response.HbResult["userId"].ToString();
                    result.Identify = identify;
                    // An empty string, not null, is stored so callers can read AccessToken without
                    // a null check; a usable token has to come from a login call such as
                    // GetCloudUserInfoByPassword.
                    result.AccessToken = string.Empty;
                }
                else
                {
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    // This is the longest error table of the registration calls; code 20024 has a
                    // different description here than in the login methods.
                    switch (result.ErrCode)
                    {
                        case "20203":
                            result.ErrDesc = "组织账户名被占用";
                            break;
                        case "20103":
                            result.ErrDesc = "用户的邮箱已经被占用";
                            break;
                        case "20104":
                            result.ErrDesc = "用户的手机已经被占用";
                            break;
                        case "20105":
                            result.ErrDesc = "用户的登录名被占用";
                            break;
                        case "20001":
                            result.ErrDesc = "注册来源不存在";
                            break;
                        case "20010":
                            result.ErrDesc = "注册码无效";
                            break;
                        case "20122":
                            result.ErrDesc = "用户昵称被占用";
                            break;
                        case "20024":
                            result.ErrDesc = "数量操作限制";
                            break;
                        case "20129":
                            result.ErrDesc = "用户账号错误";
                            break;
                        case "25004":
                            result.ErrDesc = "认证码不存在";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Lists the organisations of the token's user that do not yet report an active
        /// subscription to the configured app. Each organisation triggers one extra
        /// GetOrgIsSubscribeT6 request, so a user in three organisations costs four requests in
        /// total.
        /// </summary>
        public ResultDTO GetCloudOrgList(string accessToken)
        {
            #region 调用云接口查询用户所属的组织信息

            var cspRequestContent = new CSPRequestContent("GetCloudOrgList");
            cspRequestContent.RequestType = HttpRequestTypeEnum.GET;
            cspRequestContent.RelativeUrl = "/api/v1/user";

            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("access_token", accessToken);
            // needOrgLists is "1" here so the response includes orgListInfo; the login calls send
            // "0".
            cspRequestContent.UrlDataDic.Add("needOrgLists", "1");

            ResultDTO result = new ResultDTO();

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    // orgListInfo is expected to be a nested dictionary holding an "orgList" array
                    // of per-organisation dictionaries.
                    var orgListInfoDics = response.HbResult["orgListInfo"] as Dictionary<string, object>;
                    var orgLists = orgListInfoDics["orgList"] as object[];

                    foreach (var orgList in orgLists)
                    {
                        var orgDic = (Dictionary<string, object>) orgList;
                        //如果企业号尚未订阅应用
                        if (!GetOrgIsSubscribeT6(accessToken, orgDic["orgId"].ToString()).RetResult.Equals("true"))
                        {
                            // Each kept organisation adds orgId, a carriage return, its full name
                            // and a newline: ids A1 and B2 named Alpha and Beta give
                            // "A1\rAlpha\nB2\rBeta\n" before trimming.
                            result.RetResult += orgDic["orgId"] + "\r" + orgDic["orgFullName"] + "\n";
                        }
                    }
                    // Removes the trailing newline so callers can split on "\n" without getting an
                    // empty last entry.
                    result.RetResult = result.RetResult.TrimEnd('\n');
                }
                else
                {
                    // Codes 20106 and 20110 have their own texts here; any other code gets the
                    // default text.
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    switch (result.ErrCode)
                    {
                        case "20106":
                            result.ErrDesc = "用户未找到";
                            break;
                        case "20110":
                            result.ErrDesc = "用户无所属组织";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Creates an organisation for the token's user. An empty orgFullName is rejected locally
        /// with ErrCode "4000" and no request is made; the other arguments are not checked. On
        /// success OrgId comes from the response and OrgFullName echoes the argument.
        /// </summary>
        public CloudOrgDTO CreateCloudOrg(string accessToken, string orgFullName, string orgSecret)
        {
            var result = new CloudOrgDTO();

            #region 检查传入参数

            if (string.IsNullOrEmpty(orgFullName))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "企业名称不能为空";

                return result;
            }

            #endregion

            #region 调用云接口创建成功

            var cspRequestContent = new CSPRequestContent("CreateCloudOrg");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/api/v1/orgUser/createNewOrg";
            cspRequestContent.PostDataPre = "entUserInfo";

            // accessToken and orgSecret travel as query fields while orgFullName is posted under
            // the "entUserInfo" group.
            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("access_token", accessToken);
            cspRequestContent.UrlDataDic.Add("orgSecret", orgSecret);
            cspRequestContent.PostDataDic.Add("orgFullName", orgFullName);

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                // On a true result the orgId key must be present, otherwise the lookup below
                // throws and the method returns ErrCode 5000.
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    result.OrgId = response.HbResult["orgId"].ToString();
                    result.OrgFullName = orgFullName;
                }
                else
                {
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    switch (result.ErrCode)
                    {
                        case "10003":
                            result.ErrDesc = "参数超出最大长度";
                            break;
                        case "20231":
                            result.ErrDesc = "企业全称被占用";
                            break;
                        case "20143":
                            result.ErrDesc = "用户和isv关系不存在";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Adds an existing user to an existing organisation. orgFullName is not sent; it is only
        /// copied into the DTO on success, together with the orgId argument, so the returned name
        /// is whatever the caller passed.
        /// </summary>
        public CloudOrgDTO JoinCloudOrg(string orgId, string orgFullName, string userId)
        {
            #region 调用云接口创建成功

            var cspRequestContent = new CSPRequestContent("JoinCloudOrg");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            // This endpoint sits under special_api and is called with appKey and appSecret but no
            // access token.
            cspRequestContent.RelativeUrl = "/special_api/v1/orgAddExistsUser";
            cspRequestContent.PostDataPre = "orgUserInfo";

            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
            cspRequestContent.PostDataDic.Add("orgId", orgId);
            cspRequestContent.PostDataDic.Add("userId", userId);

            CloudOrgDTO result = new CloudOrgDTO();

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    result.OrgId = orgId;
                    result.OrgFullName = orgFullName;
                }
                else
                {
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    // The error table covers both organisation-side and user-side codes, since
                    // either party may be missing or already linked.
                    switch (result.ErrCode)
                    {
                        case "20235":
                            result.ErrDesc = "appKey没有访问权限";
                            break;
                        case "20204":
                            result.ErrDesc = "企业不存在";
                            break;
                        case "20119":
                            result.ErrDesc = "用户登陆信息未找到";
                            break;
                        case "20116":
                            result.ErrDesc = "用户已经在企业中";
                            break;
                        case "20110":
                            result.ErrDesc = "用户无所属企业";
                            break;
                        case "20230":
                            result.ErrDesc = "企业管理员禁止离开企业";
                            break;
                        case "20106":
                            result.ErrDesc = "用户未找到";
                            break;
                        case "20802":
                            result.ErrDesc = "员工不存在";
                            break;
                        case "20811":
                            result.ErrDesc = "员工已经绑定了用户";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Checks whether a single user belongs to an organisation. RetResult receives the first
        /// returned entry's isInOrg value lowercased, so it is "true" or "false" for boolean or
        /// text values.
        /// </summary>
        public ResultDTO GetJoinedCloudUserId(string orgId, string userId)
        {
            var cspRequestContent = new CSPRequestContent("GetJoinedCloudUserId");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/special_api/v1/orgUser/judgeUsersInOrg";

            cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("orgId", orgId);
            cspRequestContent.UrlDataDic.Add("userIdList", userId);

            ResultDTO result = new ResultDTO();

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    var userInfoDics = response.HbResult["userInfo"] as object[];
                    // An empty userInfo array is treated as an error with ErrCode "5000", but
                    // IsSuccess stays true because it was already set from the server flag;
                    // callers need to check ErrCode as well.
                    if (0 < userInfoDics.Length)
                    {
                        // Only the first entry is read, which matches sending a single userId;
                        // extra entries are ignored.
                        var userInfoDic = (Dictionary<string, object>)userInfoDics[0];
                        result.RetResult = userInfoDic["isInOrg"].ToString().ToLower();
                    }
                    else
                    {
                        result.ErrCode = "5000";
                        result.ErrDesc = "错误";

                        LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                    }
                }
                else
                {
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    result.ErrDesc = "错误";

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }
        }

        /// <summary>
        /// Same endpoint as GetJoinedCloudUserId, but the userId argument may list several users
        /// and every returned entry is examined. RetResult becomes a comma-separated list of
        /// userIds whose isInOrg is true.
        /// </summary>
        public ResultDTO GetJoinedCloudUserIdList(string orgId, string userId)
        {
            var cspRequestContent = new CSPRequestContent("GetJoinedCloudUserIdList");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/special_api/v1/orgUser/judgeUsersInOrg";

            cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("orgId", orgId);
            cspRequestContent.UrlDataDic.Add("userIdList", userId);

            ResultDTO result = new ResultDTO();

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    var userInfoDics = response.HbResult["userInfo"] as object[];
                    if (0 < userInfoDics.Length)
                    {
                        // Initialised to empty so that when no user is in the organisation
                        // RetResult is "" rather than left unset.
                        result.RetResult = string.Empty;
                        // Each element is cast to a dictionary by the foreach; an element of
                        // another type throws InvalidCastException and ends in the catch block
                        // with ErrCode 5000.
                        foreach (Dictionary<string,object> userInfoDic in userInfoDics)
                        {
                            if (userInfoDic["isInOrg"].ToString().ToLower().Equals("true"))
                            {
                                // Entries u1 true, u2 false and u3 true give "u1,u2"… no: they
                                // give "u1,u3," here, which the next line trims to "u1,u3".
                                result.RetResult += userInfoDic["userId"].ToString() + ",";
                            }
                        }
                        result.RetResult = result.RetResult.TrimEnd(',');
                    }
                    else
                    {
                        result.ErrCode = "5000";
                        result.ErrDesc = "错误";

                        LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                    }
                }
                else
                {
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    result.ErrDesc = "错误";

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }
        }

        /// <summary>
        /// Stores a unique code and unique id in the organisation's external data. Each argument is
        /// checked for null or empty in order and the first empty one is reported with ErrCode
        /// "4000" and its name, so only one problem is reported per call and no request is sent.
        /// </summary>
        public ResultDTO SetCloudOrgUnique(string accessToken, string orgId, string uniqueCode, string uniqueId)
        {
            ResultDTO result = new ResultDTO();

            #region 检查传入参数

            if (string.IsNullOrEmpty(accessToken))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "accessToken为空";

                return result;
            }
            if (string.IsNullOrEmpty(orgId))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "orgId为空";

                return result;
            }
            if (string.IsNullOrEmpty(uniqueCode))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "uniqueCode为空";

                return result;
            }
            if (string.IsNullOrEmpty(uniqueId))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "uniqueId为空";

                return result;
            }

            #endregion

            #region 调用云接口成功

            var cspRequestContent = new CSPRequestContent("SetCloudOrgUniqueCode");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/api/v1/orgExternal/setOrgExternal";

            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
            cspRequestContent.UrlDataDic.Add("access_token", accessToken);
            cspRequestContent.UrlDataDic.Add("orgId", orgId);
            // The external field is a JSON object built by concatenation with two string members
            // holding uniqueCode and uniqueId, for example code C1 and id 42 end up as the two
            // quoted values "C1" and "42".
            cspRequestContent.UrlDataDic.Add("external", "{\"tplusEnterpriseUniqueCode\":\"" + uniqueCode + "\",\"tplusEnterpriseUniqueId\":\"" + uniqueId + "\"}");

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                //{"result":"true"}
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (!result.IsSuccess)
                {
                    //{"errorCode":"10001","result":"false"}
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    // 50000 in this table is a server-side code and is not the local "5000" used
                    // for exceptions.
                    switch (result.ErrCode)
                    {
                        case "20204":
                            result.ErrDesc = "企业不存在";
                            break;
                        case "20238":
                            result.ErrDesc = "企业扩展信息为空";
                            break;
                        case "50000":
                            result.ErrDesc = "查询时异常";
                            break;
                        case "20305":
                            result.ErrDesc = "appKey无访问权限";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Same endpoint and error table as SetCloudOrgUnique, but the external JSON carries only
        /// the unique-code member; uniqueId is neither checked nor sent.
        /// </summary>
        public ResultDTO SetCloudOrgUniqueCode(string accessToken, string orgId, string uniqueCode)
        {
            ResultDTO result = new ResultDTO();

            #region 检查传入参数

            if (string.IsNullOrEmpty(accessToken))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "accessToken为空";

                return result;
            }
            if (string.IsNullOrEmpty(orgId))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "orgId为空";

                return result;
            }
            if (string.IsNullOrEmpty(uniqueCode))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "uniqueCode为空";

                return result;
            }

            #endregion

            #region 调用云接口成功

            var cspRequestContent = new CSPRequestContent("SetCloudOrgUniqueCode");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/api/v1/orgExternal/setOrgExternal";

            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
            cspRequestContent.UrlDataDic.Add("access_token", accessToken);
            cspRequestContent.UrlDataDic.Add("orgId", orgId);
            // With uniqueCode C1 the external field becomes a one-member JSON object whose only
            // value is "C1".
            cspRequestContent.UrlDataDic.Add("external", "{\"tplusEnterpriseUniqueCode\":\"" + uniqueCode + "\"}");

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                //{"result":"true"}
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (!result.IsSuccess)
                {
                    //{"errorCode":"10001","result":"false"}
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    switch (result.ErrCode)
                    {
                        case "20204":
                            result.ErrDesc = "企业不存在";
                            break;
                        case "20238":
                            result.ErrDesc = "企业扩展信息为空";
                            break;
                        case "50000":
                            result.ErrDesc = "查询时异常";
                            break;
                        case "20305":
                            result.ErrDesc = "appKey无访问权限";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Writes a dogNum value into an organisation's external data through the app-level
        /// endpoint. Both orgId and dogId must be non-empty; otherwise ErrCode "4000" is returned
        /// before any request.
        /// </summary>
        public ResultDTO SetCloudOrgDogID(string orgId, string dogId)
        {
            ResultDTO result = new ResultDTO();

            #region 检查传入参数

            if (string.IsNullOrEmpty(orgId))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "orgId为空";

                return result;
            }
            if (string.IsNullOrEmpty(dogId))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "dogId为空";

                return result;
            }

            #endregion

            #region 调用云接口成功

            var cspRequestContent = new CSPRequestContent("SetCloudOrgDogID");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            // Unlike the setOrgExternal calls above, this special_api path takes no access_token,
            // only appKey and appSecret.
            cspRequestContent.RelativeUrl = "/special_api/v1/orgExternal/setOrgExternalByApp";

            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
            cspRequestContent.UrlDataDic.Add("orgId", orgId);
            // The external JSON holds a single dogNum member set to the dogId string.
            cspRequestContent.UrlDataDic.Add("external", "{\"dogNum\":\"" + dogId + "\"}");

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                //{"result":"true"}
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (!result.IsSuccess)
                {
                    //{"errorCode":"10001","result":"false"}
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    // This error table lists app-level codes such as 20310; codes from the
                    // user-token endpoints are not mapped here.
                    switch (result.ErrCode)
                    {
                        case "10001":
                            result.ErrDesc = "参数格式错误";
                            break;
                        case "10004":
                            result.ErrDesc = "填入参数为空";
                            break;
                        case "10006":
                            result.ErrDesc = "appKey错误";
                            break;
                        case "10007":
                            result.ErrDesc = "appSecret错误";
                            break;
                        case "20123":
                            result.ErrDesc = "用户不在组织的企业客户身份中";
                            break;
                        case "20305":
                            result.ErrDesc = "appKey没有访问权限";
                            break;
                        case "20306":
                            result.ErrDesc = "应用不存在";
                            break;
                        case "20310":
                            result.ErrDesc = "企业未订阅应用";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Reads the organisation's stored unique code. Only orgId is checked for emptiness. Three
        /// cases return early with IsSuccess true and RetResult "": an empty list, a missing or
        /// non-dictionary "external" entry, or an external map without the code key.
        /// </summary>
        public ResultDTO GetCloudOrgUniqueCode(string accessToken, string orgId)
        {
            ResultDTO result = new ResultDTO();

            #region 检查传入参数

            if (string.IsNullOrEmpty(orgId))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "orgId为空";

                return result;
            }

            #endregion

            #region 调用云接口成功

            var cspRequestContent = new CSPRequestContent("GetCloudOrgUniqueCode");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/special_api/v1/orgExternal/findOrgExternalList";

            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
            // orgIdList carries the single orgId; the endpoint returns a list, and only its first
            // element is examined below.
            cspRequestContent.UrlDataDic.Add("orgIdList", orgId);

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    var externalDics = response.HbResult["orgExternalList"] as object[];
                    if (externalDics.Length <= 0)
                    {
                        result.RetResult = "";
                        return result;
                    }
                    var external = externalDics[0] as Dictionary<string, object>;
                    // The same variable is reused for the inner "external" map; if that value is
                    // not a dictionary the as cast yields null and the next check returns "".
                    external = external["external"] as Dictionary<string, object>;
                    if (external == null || !external.ContainsKey("tplusEnterpriseUniqueCode"))
                    {
                        result.RetResult = "";
                        return result;
                    }
                    // Only the unique-code member is read; other members of the external map, such
                    // as the unique id, are ignored.
                    result.RetResult = external["tplusEnterpriseUniqueCode"].ToString();
                }
                else
                {
                    //{"result":"false","errorCode":"10001"}
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    switch (result.ErrCode)
                    {
                        case "10001":
                            result.ErrDesc = "参数格式错误";
                            break;
                        case "10004":
                            result.ErrDesc = "填入参数为空";
                            break;
                        case "10006":
                            result.ErrDesc = "appKey错误";
                            break;
                        case "10007":
                            result.ErrDesc = "appSecret错误";
                            break;
                        case "20306":
                            result.ErrDesc = "应用不存在";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Subscribes the organisation to the app through orgSubUnlimitedApp. Only orgId is
        /// validated; accessToken is sent as given. The param field is a one-member JSON object
        /// holding the orgId string.
        /// </summary>
        public ResultDTO SetOrgSubscribeT6(string accessToken, string orgId)
        {
            ResultDTO result = new ResultDTO();

            #region 检查传入参数

            if (string.IsNullOrEmpty(orgId))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "orgId为空";

                return result;
            }

            #endregion

            #region 调用云接口成功

            var cspRequestContent = new CSPRequestContent("OrgSubUnlimitedApp");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/api/v1/subscribe/orgSubUnlimitedApp";

            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
            cspRequestContent.UrlDataDic.Add("access_token", accessToken);
            cspRequestContent.UrlDataDic.Add("param", "{\"orgId\":\"" + orgId + "\"}");

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                //{"result":"true"}
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (!result.IsSuccess)
                {
                    //{"errorCode":"10001","result":"false"}
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    // 20415 means a subscription already exists, and it is still reported as a
                    // failure, so callers that subscribe idempotently must treat that code as
                    // success themselves.
                    switch (result.ErrCode)
                    {
                        case "10001":
                            result.ErrDesc = "参数格式错误";
                            break;
                        case "10004":
                            result.ErrDesc = "填入参数为空";
                            break;
                        case "10006":
                            result.ErrDesc = "appKey错误";
                            break;
                        case "20204":
                            result.ErrDesc = "企业id不存在";
                            break;
                        case "20306":
                            result.ErrDesc = "应用不存在";
                            break;
                        case "20123":
                            result.ErrDesc = "用户不在组织的企业身份中";
                            break;
                        case "20415":
                            result.ErrDesc = "订阅已存在";
                            break;
                        case "50000":
                            result.ErrDesc = "服务器内部异常";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Cancels the organisation's app subscription through an app-level endpoint that needs no
        /// access token. It uses the same error table as SetOrgSubscribeT6, including the
        /// already-subscribed code.
        /// </summary>
        public ResultDTO UnsetOrgSubscribeT6(string orgId)
        {
            ResultDTO result = new ResultDTO();

            #region 检查传入参数

            if (string.IsNullOrEmpty(orgId))
            {
                result.IsSuccess = false;
                result.ErrCode = "4000";
                result.ErrDesc = "orgId为空";

                return result;
            }

            #endregion

            #region 调用云接口成功

            var cspRequestContent = new CSPRequestContent("CancelOrgSubscribedAppSpec");
            cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
            cspRequestContent.RelativeUrl = "/special_api/v1/subscribe/cancelOrgSubscribedAppSpec";

            cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
            cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
            // The only business field is orgId; which app is cancelled is not sent in this method.
            cspRequestContent.UrlDataDic.Add("orgId", orgId);

            var cspRequest = new CSPRequest(cspRequestContent);
            try
            {
                //{"result":"true"}
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (!result.IsSuccess)
                {
                    //{"errorCode":"10001","result":"false"}
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    switch (result.ErrCode)
                    {
                        case "10001":
                            result.ErrDesc = "参数格式错误";
                            break;
                        case "10004":
                            result.ErrDesc = "填入参数为空";
                            break;
                        case "10006":
                            result.ErrDesc = "appKey错误";
                            break;
                        case "20204":
                            result.ErrDesc = "企业id不存在";
                            break;
                        case "20306":
                            result.ErrDesc = "应用不存在";
                            break;
                        case "20123":
                            result.ErrDesc = "用户不在组织的企业身份中";
                            break;
                        case "20415":
                            result.ErrDesc = "订阅已存在";
                            break;
                        case "50000":
                            result.ErrDesc = "服务器内部异常";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message, e);

                result.IsSuccess = false;
                result.ErrCode = "5000";
                result.ErrDesc = e.Message;

                return result;
            }

            #endregion
        }

        /// <summary>
        /// Reports whether the organisation has an active subscription to CSPConstant.AppID.
        /// RetResult is set to "true" only when a matching entry with status "1" is found and is
        /// otherwise left untouched. The whole body is inside the try, and the catch logs only the
        /// message, leaving ErrCode and IsSuccess as they were, unlike the other methods that set
        /// "5000".
        /// </summary>
        public ResultDTO GetOrgIsSubscribeT6(string accessToken, string orgId)
        {
            ResultDTO result = new ResultDTO();
            try
            {
                #region 调用云接口成功

                var cspRequestContent = new CSPRequestContent("getOrgSubAppDetailInfo");
                cspRequestContent.RequestType = HttpRequestTypeEnum.GET;
                cspRequestContent.RelativeUrl = "/api/v1/subscribe/getOrgSubAppDetailInfo";

                cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
                cspRequestContent.UrlDataDic.Add("access_token", accessToken);
                cspRequestContent.UrlDataDic.Add("orgId", orgId);

                var cspRequest = new CSPRequest(cspRequestContent);
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    // The detail value is turned back into text and reparsed with
                    // JSONParser.Dynamic so its entries can be walked with dynamic member access
                    // to appId and status.
                    dynamic dic = JSONParser.Dynamic(response.HbResult["orgSubAppDetailInfo"].ToString());
                    foreach (dynamic child in dic)
                    {
                        // Both appId and status are compared as strings, so a numeric status 1 and
                        // the text "1" both match.
                        if (child.appId.ToString().Equals(CSPConstant.AppID))
                        {
                            if (child.status.ToString().Equals("1"))
                            {
                                result.RetResult = "true";
                                // The loop stops at the first active entry for the app; later
                                // entries are not read.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    //{"errorCode":"10001","result":"false"}
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    // Codes 20110 and 20123 describe missing organisation membership; other codes
                    // get the default text.
                    switch (result.ErrCode)
                    {
                        case "10001":
                            result.ErrDesc = "参数格式错误";
                            break;
                        case "10004":
                            result.ErrDesc = "填入参数为空";
                            break;
                        case "10006":
                            result.ErrDesc = "appKey错误";
                            break;
                        case "20110":
                            result.ErrDesc = "用户无所属组织";
                            break;
                        case "20123":
                            result.ErrDesc = "用户不在组织内";
                            break;
                        default:
                            result.ErrDesc = "错误";
                            break;
                    }

                    LoggerAdapter.Error(result.ErrCode + "==>" + result.ErrDesc);
                }

                #endregion
            }
            catch (Exception e)
            {
                LoggerAdapter.Error(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Fetches the users linked to an organisation identified by orgType and orgIdentify,
        /// returning the raw JSON response text when the server reports success. A failed result or
        /// any exception returns "", and two known error codes are logged.
        /// </summary>
        public string organizationUser(string orgType, string orgIdentify)
        {
            try
            {
                #region 调用sn查询云账户email

                string responseResult = "";
                string retStr = "";


                var cspRequestContent = new CSPRequestContent("organizationUser");
                cspRequestContent.RequestType = HttpRequestTypeEnum.GET;
                cspRequestContent.RelativeUrl = "/special_api/v1/organization/organizationUser";

                cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
                cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
                // orgType is already a string, so ToString returns the same text; a null orgType
                // throws here and the method returns "".
                cspRequestContent.UrlDataDic.Add("orgType", orgType.ToString());
                cspRequestContent.UrlDataDic.Add("orgIdentify", orgIdentify);

                var cspRequest = new CSPRequest(cspRequestContent);

                // Execute returns the raw response text, which is decoded here with
                // CloudAppUtility.Deserialize instead of using the response map of
                // ExecuteAndGetResponse.
                responseResult = cspRequest.Execute();
                var map = CloudAppUtility.Deserialize(responseResult);

                if (map["result"].ToString().ToLower().Equals("true"))
                {
                    // The full response text is returned, not just the users array, so callers
                    // parse it again themselves.
                    retStr = responseResult;
                }
                else
                {
                    // Both codes are compared one after the other with separate ifs; since a
                    // response carries one code, at most one of the two log lines fires.
                    if (map["errorCode"].ToString().Equals("20204"))
                    {
                        LoggerAdapter.Error("organizationUser1:20204:组织不存在");
                    }
                    if (map["errorCode"].ToString().Equals("20216"))
                    {
                        LoggerAdapter.Error("organizationUser1:20216:组织没有指定身份");
                    }
                }
                return retStr;
                #endregion
            }
            catch (Exception ex)
            {
                LoggerAdapter.Error(ex.Message, ex);
                return "";
            }
        }

        /// <summary>
        /// Same request as organizationUser, but returns one field of every user joined by spaces.
        /// With parm "email" and two users whose values are v1 and v2 the result is "v1 v2". A
        /// failed result gives "", while any exception, including a user without the parm key,
        /// gives null.
        /// </summary>
        public string organizationUser1(string orgType, string orgIdentify, string parm)
        {
            try
            {
                #region 调用sn查询云账户email

                var cspRequestContent = new CSPRequestContent("organizationUser");
                cspRequestContent.RequestType = HttpRequestTypeEnum.GET;
                cspRequestContent.RelativeUrl = "/special_api/v1/organization/organizationUser";
                string responseResult = "";
                string retStr = "";

                cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
                cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
                cspRequestContent.UrlDataDic.Add("orgType", orgType.ToString());
                cspRequestContent.UrlDataDic.Add("orgIdentify", orgIdentify);

                var cspRequest = new CSPRequest(cspRequestContent);

                responseResult = cspRequest.Execute();
                var map = CloudAppUtility.Deserialize(responseResult);

                if (map["result"].ToString().ToLower().Equals("true"))
                {
                    // The users value must be an object array of dictionaries; a missing "users"
                    // key throws and the method returns null.
                    var users = (System.Object[])map["users"];
                    for (int i = 0; i < users.Length; i++)
                    {
                        var user_ = (Dictionary<string, System.Object>)users.GetValue(i);
                        // Each value is followed by a space and the final Trim removes the
                        // trailing one; a value that is itself empty still adds a space, which
                        // Trim only removes at the ends.
                        retStr = retStr + user_[parm] + " ";
                    }
                }
                else
                {
                    if (map["errorCode"].ToString().Equals("20204"))
                    {
                        LoggerAdapter.Error("organizationUser1:20204:组织不存在");
                    }
                    if (map["errorCode"].ToString().Equals("20216"))
                    {
                        LoggerAdapter.Error("organizationUser1:20216:组织没有指定身份");
                    }
                }
                return retStr.Trim();
                #endregion
            }
            catch (Exception ex)
            {
                LoggerAdapter.Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Like organizationUser1, but each value is wrapped in single quotes: v1 and v2 give "'v1'
        /// 'v2'". A failed result gives "", an exception gives null.
        /// </summary>
        public string organizationUserString(string orgType, string orgIdentify, string parm)
        {
            try
            {
                #region 调用sn查询云账户email

                var cspRequestContent = new CSPRequestContent("organizationUser");
                cspRequestContent.RequestType = HttpRequestTypeEnum.GET;
                cspRequestContent.RelativeUrl = "/special_api/v1/organization/organizationUser";
                string responseResult = "";
                string retStr = "";

                cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
                cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
                cspRequestContent.UrlDataDic.Add("orgType", orgType.ToString());
                cspRequestContent.UrlDataDic.Add("orgIdentify", orgIdentify);

                var cspRequest = new CSPRequest(cspRequestContent);

                responseResult = cspRequest.Execute();
                var map = CloudAppUtility.Deserialize(responseResult);

                if (map["result"].ToString().ToLower().Equals("true"))
                {
                    var users = (System.Object[])map["users"];
                    for (int i = 0; i < users.Length; i++)
                    {
                        var user_ = (Dictionary<string, System.Object>)users.GetValue(i);
                        // The quotes are added around the raw value without escaping anything
                        // inside it.
                        retStr = retStr + "'" + user_[parm] + "' ";
                    }
                }
                else
                {
                    if (map["errorCode"].ToString().Equals("20204"))
                    {
                        LoggerAdapter.Error("organizationUser1:20204:组织不存在");
                    }
                    if (map["errorCode"].ToString().Equals("20216"))
                    {
                        LoggerAdapter.Error("organizationUser1:20216:组织没有指定身份");
                    }
                }
                return retStr.Trim();
                #endregion
            }
            catch (Exception ex)
            {
                LoggerAdapter.Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Registers one user, by mobile or email, and adds them to orgId in a single call. The app
        /// key and secret are decrypted from constants and the download URL is included in the
        /// invitation. It returns the raw response text on success and "" otherwise.
        /// </summary>
        public string RegCloudUserAndJoinOrg(string inviteUserName, bool isMobile, string identify, string userName, string orgId)
        {
            string appKey = CloudAppUtility.Decrypto(CSPConstant.AppKey);
            string appSecret = CloudAppUtility.Decrypto(CSPConstant.AppSecret);
            string url = CSPConstant.CSPDownLoadUrl;
            List<Tuple<string, bool, string>> identify_isMobile_UserNameList = new List<Tuple<string, bool, string>>();
            // A one-element list lets the single-user call share the batch builder with
            // RegCloudUsersAndJoinOrg.
            identify_isMobile_UserNameList.Add(new Tuple<string, bool, string>(identify, isMobile, userName));
            string regResult = RegCloudUserAndJoinOrg(appKey, appSecret, inviteUserName, identify_isMobile_UserNameList, orgId, url);
            return regResult;
        }
        /// <summary>
        /// Builds and sends the batch request directly with HttpWebRequest instead of CSPRequest,
        /// so every credential field is set explicitly in the form body. The response is decoded
        /// with CloudAppUtility.Deserialize; success returns the whole response text, and every
        /// failure path returns "".
        /// </summary>
        private string RegCloudUserAndJoinOrg(string appKey, string appSecret, string inviteUserName, List<Tuple<string, bool, string>> identify_isMobile_UserNameList, string orgId, string url)
        {
            try
            {
                #region 调用注册并加入组织

                string responseResult = "";
                string retStr = "";

                // The full address is CSPConstant.CSPUrl followed by the orgAddUser path.
                HttpWebRequest httpWebReq = (HttpWebRequest)WebRequest.Create(CSPConstant.CSPUrl + "/special_api/v1/orgAddUser");
                Encoding encoding = Encoding.UTF8;
                StringBuilder sbArray = new StringBuilder(256);
                // Item1 is the identify, Item2 whether it is a mobile number, Item3 the display
                // name; the tuple order must match what the public overloads build.
                foreach (Tuple<string, bool, string> identify in identify_isMobile_UserNameList)
                {
                    sbArray.Append("{");
                    if (identify.Item2)//手机
                    {
                        // Mobile entries carry fixed SMS template ids for existing and new users
                        // plus a nested smsKv object; email entries carry only the four basic
                        // fields.
                        sbArray.AppendFormat("\"mobile\":\"{0}\",\"name\":\"{1}\",\"operatorName\":\"{2}\",\"url\":\"{3}\",\"SMS_ID_FOR_EXISTS_USER\":\"SMS_14\",\"SMS_ID_FOR_NEW_USER\":\"SMS_13\"",
                            identify.Item1, identify.Item3, inviteUserName, url);
                        sbArray.AppendFormat(",");
                        sbArray.AppendFormat("\"smsKv\":");
                        sbArray.Append("{");
                        // orgName in the SMS values is a fixed literal and not the organisation's
                        // real name.
                        sbArray.AppendFormat("\"name\":\"{0}\",\"username\":\"{1}\",\"orgName\":\"{2}\",\"mobile\":\"{3}\",\"url\":\"{4}\"",
                            inviteUserName, identify.Item3, "公司", identify.Item1, url);
                        sbArray.Append("}");

                    }
                    else//email
                    {
                        sbArray.AppendFormat("\"email\":\"{0}\",\"name\":\"{1}\",\"operatorName\":\"{2}\",\"url\":\"{3}\"",
                        identify.Item1, identify.Item3, inviteUserName, url);
                    }
                    // Each entry ends with "}," so two users give "{…},{…}," before the next step
                    // drops the last comma.
                    sbArray.Append("},");
                }
                // Removes only the final comma; with an empty list the builder is empty, nothing
                // is removed and the array below becomes "[]".
                if (sbArray.Length > 0)
                    sbArray.Remove(sbArray.ToString().Length - 1, 1);

                // Each form value is URL-encoded before joining, giving a body of the form
                // appKey=…&appSecret=…&orgId=…&originCode=…&userInfoArrayList=… where the last
                // value is the encoded JSON array.
                string content = "appKey=" + System.Web.HttpUtility.UrlEncode(appKey);
                content += "&";
                content = content + "appSecret=" + System.Web.HttpUtility.UrlEncode(appSecret);
                content += "&";
                content = content + "orgId=" + System.Web.HttpUtility.UrlEncode(orgId);
                content += "&";
                content = content + "originCode=" + System.Web.HttpUtility.UrlEncode(CloudAppUtility.Decrypto(CSPConstant.OriginCode));
                content += "&";
                content = content + "userInfoArrayList=" + System.Web.HttpUtility.UrlEncode("[" + sbArray.ToString() + "]");
                // ASCII is enough because UrlEncode percent-encodes every non-ASCII UTF-8 byte, so
                // the body holds only ASCII characters and the byte count equals the string
                // length.
                byte[] requestBytes = System.Text.Encoding.ASCII.GetBytes(content);

                responseResult = string.Empty;
                httpWebReq.Method = "POST";
                httpWebReq.ContentType = "application/x-www-form-urlencoded";
                // ContentLength has to be set before GetRequestStream is called, and it must equal
                // the bytes written below.
                httpWebReq.ContentLength = requestBytes.Length;
                using (Stream requestStream = httpWebReq.GetRequestStream())
                {
                    requestStream.Write(requestBytes, 0, requestBytes.Length);
                    requestStream.Close();
                }

                // The response and its reader are disposed by the using blocks, which releases the
                // connection even when reading fails.
                using (HttpWebResponse responseReult = (HttpWebResponse)httpWebReq.GetResponse())
                {
                    using (StreamReader sWriter = new StreamReader(responseReult.GetResponseStream(), encoding))
                    {
                        responseResult = sWriter.ReadToEnd().ToString();
                    }
                }

                responseResult = responseResult.ToString();
                // An empty body cannot be decoded, so it is logged and treated as a failure before
                // Deserialize is reached.
                if (string.IsNullOrEmpty(responseResult))
                {
                    LoggerAdapter.Error("RegCloudUserAndJoinOrg:未知原因");
                    return "";
                }
                var map = CloudAppUtility.Deserialize(responseResult);

                // Success is detected the same way as in the CSPRequest-based methods, by
                // lowercasing the "result" value and comparing it to "true".
                if (map["result"].ToString().ToLower().Equals("true"))
                {
                    retStr = responseResult;
                }
                else
                {
                    // Each known code only produces its own log line; the caller receives "" for
                    // all of them and cannot tell the codes apart.
                    if (map["errorCode"].ToString().Equals("20235"))
                    {
                        LoggerAdapter.Error("RegCloudUserAndJoinOrg:20235:appKey没有访问权限");
                    }
                    if (map["errorCode"].ToString().Equals("20001"))
                    {
                        LoggerAdapter.Error("RegCloudUserAndJoinOrg:20001:注册来源不存在");
                    }
                    if (map["errorCode"].ToString().Equals("20204"))
                    {
                        LoggerAdapter.Error("RegCloudUserAndJoinOrg:20204:企业不存在");
                    }
                    if (map["errorCode"].ToString().Equals("20216"))
                    {
                        LoggerAdapter.Error("RegCloudUserAndJoinOrg:20216:组织没有指定身份");
                    }
                    if (map["errorCode"].ToString().Equals("20024"))
                    {
                        LoggerAdapter.Error("RegCloudUserAndJoinOrg:20024:参数中用户数量超过最大限制");
                    }
                }
                #endregion
                return retStr;
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Close();
                // The preceding line closes the response attached to a WebException, so a server
                // error status does not leave its connection open; the error is then logged and ""
                // returned.
                LoggerAdapter.Error("RegCloudUserAndJoinOrg:" + ex.Message, ex);
                return "";
            }
        }

        /// <summary>
        /// Batch form of RegCloudUserAndJoinOrg: identifys and userNames are comma lists paired by
        /// position, and all entries share the same isMobile flag. "a,b" with "A,B" yields the
        /// pairs (a,A) and (b,B).
        /// </summary>
        public string RegCloudUsersAndJoinOrg(string inviteUserName, bool isMobile, string identifys, string userNames, string orgId)
        {
            string appKey = CloudAppUtility.Decrypto(CSPConstant.AppKey);
            string appSecret = CloudAppUtility.Decrypto(CSPConstant.AppSecret);
            string url = CSPConstant.CSPDownLoadUrl;
            List<Tuple<string, bool, string>> identify_isMobile_UserNameList = new List<Tuple<string, bool, string>>();
            string[] identifyList = identifys.Split(',');
            string[] userNameList = userNames.Split(',');
            // Split always yields at least one element, so the real rule is equal counts; when
            // counts differ no pairs are built and the request is still sent with an empty user
            // array.
            if (identifyList.Length > 0 && userNameList.Length > 0 && identifyList.Length == userNameList.Length)
            {
                for (int i = 0; i < userNameList.Length; i++)
                {
                    identify_isMobile_UserNameList.Add(new Tuple<string, bool, string>(identifyList[i], isMobile, userNameList[i]));
                }
            }
            string regResult = RegCloudUserAndJoinOrg(appKey, appSecret, inviteUserName, identify_isMobile_UserNameList, orgId, url);
            return regResult;
        }

        /// <summary>
        /// Looks up the partner code for a product serial number and returns it trimmed, or "" when
        /// the call fails, the value is absent, or any exception occurs. Non-success responses are
        /// logged at Info level with the server's error message.
        /// </summary>
        public string GetPartnerBySn(string token, string productSn)
        {
            #region 合伙人

            dynamic result = null;
            string agentCode = "";
            try
            {
                var cspRequestContent = new CSPRequestContent("getPartnerBySn");
                cspRequestContent.RequestType = HttpRequestTypeEnum.GET;
                cspRequestContent.RelativeUrl = "/api/v1/product/getPartnerBySn";

                cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
                cspRequestContent.UrlDataDic.Add("access_token", token);
                cspRequestContent.UrlDataDic.Add("productSn", productSn);

                // This request is built against BizApiHelper.Url instead of the default address
                // used by the other CSPRequest calls.
                var cspRequest = new CSPRequest(BizApiHelper.Url, cspRequestContent);
                var responseResult = cspRequest.ExecuteAndGetResponse();

                // The raw response text is parsed dynamically, so members such as result,
                // value.code and error.msg are resolved at run time.
                dynamic dic = JSONParser.Dynamic(responseResult.StrResult);
                // result is compared with the boolean true, so a text value "true" does not take
                // this branch.
                if (dic.result == true)
                {
                    result = dic;
                    // A null value means no partner is linked, and agentCode stays "".
                    if (result.value != null)
                    {
                        agentCode = result.value.code.Trim();
                    }
                }
                else
                {
                    LoggerAdapter.Info("GetPartnerBySn获取内容:" + dic.error.msg);
                }
            }
            catch (Exception ex)
            {
                LoggerAdapter.Error(ex.Message);
            }

            return agentCode;

            #endregion
        }

        /// <summary>
        /// Creates a fresh 24-byte random key, the key length of three-key Triple DES, and its
        /// RSA-encrypted form. The raw bytes stay local for encrypting the purchase data, while the
        /// base64 ciphertext travels in the URL. The public key is built from the base64 modulus
        /// CSPConstant.RSA_M and exponent Consts.RSA_E.
        /// </summary>
        private void BuildChallengeCode(out byte[] challengeCodeSrc, out string challengeCodeValue)
        {
            challengeCodeSrc = RandomBuilder.BuilderRandomBytes(24);//Challenge key
            //使用RSA公钥在客户端对Challenge key进行加密得到Challenge code
            byte[] rsaValueByte = RSA.EncryptByPublicKey(challengeCodeSrc, Convert.FromBase64String(CSPConstant.RSA_M), Convert.FromBase64String(Consts.RSA_E));

            challengeCodeValue = Convert.ToBase64String(rsaValueByte);
        }

        /// <summary>
        /// Builds a store purchase URL for an organisation. It first makes a network call for the
        /// partner code, reads ProductId from configuration for typeID, joins sn, key and orgId
        /// with semicolons, and encrypts that with a new random key, so each call returns a
        /// different URL.
        /// </summary>
        public string GetBuyUrl(int typeID, string orgId, string token, string sn, string key)
        {
            string agentCode = GetPartnerBySn(token, sn);
            string productId = CSPConfig.GetConfigValue(typeID, "ProductId");
            // With sn S1, key K1 and orgId O1 the plaintext is "S1;K1;O1".
            string info = string.Format("{0};{1};{2}", sn, key, orgId);

            //使用DES密钥对sn&key&orgId进行加密得到des code（UID）
            byte[] guidChallengeCode;
            string guidChallengeCodeEncription;

            // The random key must be built before the Triple DES step, since the same bytes are
            // used both as the DES key and as the RSA plaintext.
            BuildChallengeCode(out guidChallengeCode, out guidChallengeCodeEncription);

            byte[] desValueByte = DES3.Encrypt(Encoding.UTF8.GetBytes(info), guidChallengeCode);
            // Base64 output can contain '+', '/' and '=', which is why both encrypted values are
            // URL-encoded when placed in the query.
            string des3 = Convert.ToBase64String(desValueByte);

            LoggerAdapter.Info(string.Format("http://i.lanmeria.com/store/index.html?productId={0}&orgId={1}&agentCode={2}&uid={3}&challengeCode={4}", productId, orgId, agentCode, System.Web.HttpUtility.UrlEncode(des3), System.Web.HttpUtility.UrlEncode(guidChallengeCodeEncription)));
            // The logged string and the returned string are formatted from the same arguments, so
            // they match; any change to the URL has to be made in both.
            return string.Format("http://i.lanmeria.com/store/index.html?productId={0}&orgId={1}&agentCode={2}&uid={3}&challengeCode={4}", productId, orgId, agentCode, System.Web.HttpUtility.UrlEncode(des3), System.Web.HttpUtility.UrlEncode(guidChallengeCodeEncription));
        }

        /// <summary>
        /// Returns the organisation's active subscription details for one app. The DTO is filled
        /// only from an entry whose appId equals the argument and whose status is "1". The local
        /// ResultDTO never leaves the method, so on every failure the caller receives an empty DTO,
        /// with server errors only logged at Info level.
        /// </summary>
        public SubAppDetailInfoDTO GetOrgSubAppDetailInfo(string token, string orgId, string appId)
        {
            SubAppDetailInfoDTO dto = new SubAppDetailInfoDTO();
            try
            {
                #region 调用云接口成功

                var cspRequestContent = new CSPRequestContent("findOrgSubAppDetailInfoList");
                cspRequestContent.RequestType = HttpRequestTypeEnum.POST;
                cspRequestContent.RelativeUrl = "/special_api/v1/subscribe/findOrgSubAppDetailInfoList";
                cspRequestContent.UrlDataDic.Add("appKey", string.Empty);
                cspRequestContent.UrlDataDic.Add("appSecret", string.Empty);
                // orgIds and appIds each carry one id, so the returned list is expected to
                // describe just this organisation and app.
                cspRequestContent.UrlDataDic.Add("orgIds", orgId);
                cspRequestContent.UrlDataDic.Add("appIds", appId);

                var result = new ResultDTO();
                var cspRequest = new CSPRequest(cspRequestContent);
                var response = cspRequest.ExecuteAndGetResponse();
                result.IsSuccess = response.HbResult["result"].ToString().ToLower().Equals("true");
                if (result.IsSuccess)
                {
                    var orgSubAppDetailInfoListDics = response.HbResult["orgSubAppDetailInfoList"] as object[];

                    if (0 < orgSubAppDetailInfoListDics.Length)
                    {
                        foreach (var orgSubAppDetailInfoListDic in orgSubAppDetailInfoListDics)
                        {
                            var dic = (Dictionary<string, object>)orgSubAppDetailInfoListDic;
                            // Entries without orgSubAppDetailInfo are skipped instead of treated
                            // as errors.
                            if (dic.ContainsKey("orgSubAppDetailInfo"))
                            {
                                var orgSubAppDetailInfoDics = dic["orgSubAppDetailInfo"] as object[];
                                foreach (var orgSubAppDetailInfoDic in orgSubAppDetailInfoDics)
                                {
                                    Dictionary<string, object> orgSubAppDetailInfo = (Dictionary<string, object>)orgSubAppDetailInfoDic;
                                    if (appId == orgSubAppDetailInfo["appId"].ToString())
                                    {
                                        // Enumerable.First throws InvalidOperationException when
                                        // no app in Apps has this appId, which stops the scan and
                                        // ends in the catch block, returning the DTO as filled so
                                        // far.
                                        GetProductIdByAppId(orgSubAppDetailInfo["appId"].ToString());
                                        //只获取在使用的
                                        if (orgSubAppDetailInfo["status"].ToString() == "1")
                                        {
                                            // Every active matching entry overwrites the DTO, so
                                            // if several are present the last one wins.
                                            dto.StartDate = orgSubAppDetailInfo["startDate"].ToString();
                                            dto.EndDate = orgSubAppDetailInfo["endDate"].ToString();
                                            dto.License = orgSubAppDetailInfo["license"].ToString();
                                            dto.Status = orgSubAppDetailInfo["status"].ToString();
                                            dto.Type = orgSubAppDetailInfo["type"].ToString();
                                            dto.AuthenticationType = orgSubAppDetailInfo["authenticationType"].ToString();
                                            dto.AppId = orgSubAppDetailInfo["appId"].ToString();
                                            dto.AppName = orgSubAppDetailInfo["appName"].ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty list is recorded only in the local ResultDTO; the returned DTO
                        // stays empty.
                        result.ErrCode = "5000";
                        result.ErrDesc = "服务器内部错误";
                    }
                }
                else
                {
                    //{"errorCode":"10001","result":"false"}
                    result.ErrCode = response.HbResult["errorCode"].ToString();
                    switch (result.ErrCode)
                    {
                        case "10001":
                            result.ErrDesc = "格式错误";
                            break;
                        case "10002":
                            result.ErrDesc = "最小长度错误";
                            break;
                        case "10003":
                            result.ErrDesc = "最大长度错误";
                            break;
                        case "10004":
                            result.ErrDesc = "非空参数为空的错误";
                            break;
                        case "10005":
                            result.ErrDesc = "JSON参数格式错误";
                            break;
                        case "10006":
                            result.ErrDesc = "APPKEY 错误";
                            break;
                        case "10007":
                            result.ErrDesc = "APPSECRET错误";
                            break;
                        case "25030":
                            result.ErrDesc = "组织认证信息无效";
                            break;
                        case "25031":
                            result.ErrDesc = "用户认证信息无效";
                            break;
                        default:
                            result.ErrDesc = "服务器内部错误";
                            break;
                    }
                    // Server-side errors are logged at Info level with code and description;
                    // nothing about them reaches the caller.
                    LoggerAdapter.Info("用户授权接口findOrgSubAppDetailInfoList获取内容:" + result.ErrCode + ":" + result.ErrDesc);
                }
                #endregion
            }
            catch (Exception ex)
            {
                LoggerAdapter.Error(ex.Message);
            }
            return dto;
        }

        /// <summary>
        /// Appends the activation path and orgId to the Url configured for typeID; string.Format
        /// only fills the {0} placeholder, so the configured Url must not itself contain braces.
        /// </summary>
        public string Activate(int typeID, string orgId)
        {
            string url = CSPConfig.GetConfigValue(typeID, "Url");
            return string.Format(url + "/activeProductByActiveCode/start?orgId={0}", orgId);
        }

        /// <summary>
        /// Same pattern as Activate with the order-list path; orgId is inserted as given.
        /// </summary>
        public string GetBuyInfoUrl(int typeID, string orgId)
        {
            string url = CSPConfig.GetConfigValue(typeID, "Url");
            return string.Format(url + "/orderInfo/orgOrderListInfo?orgId={0}", orgId);
        }

        /// <summary>
        /// Static cache of app descriptors, built on first use and kept for the life of the
        /// process.
        /// </summary>
        private static List<Dictionary<string, string>> _apps;
        /// <summary>
        /// Shared lock object: it guards the one-time build of _apps and also serialises reads of
        /// the license file in ReadLicense.
        /// </summary>
        private static object _obj = new object();
        /// <summary>
        /// Double-checked locking: the outer null test avoids the lock once built, and the inner
        /// test stops a second thread that waited on the lock from building the list again.
        /// Configuration is read once, so later configuration changes are not reflected.
        /// </summary>
        private List<Dictionary<string, string>> Apps
        {
            get
            {
                if (_apps == null)
                {
                    lock (_obj)
                    {
                        if (_apps == null)
                        {
                            var apps = new List<Dictionary<string, string>>();
                            Dictionary<string, string> product;
                            product = new Dictionary<string, string>();
                            product = new Dictionary<string, string>();
                            // The single entry is filled from configuration type 4 and marked
                            // AppType "1".
                            product.Add("AppId", CSPConfig.GetConfigValue(4, "AppId"));
                            product.Add("ProductId", CSPConfig.GetConfigValue(4, "ProductId"));
                            product.Add("AppType", "1");
                            apps.Add(product);
                            // _apps is assigned only after the list is complete, so readers that
                            // skip the lock never see a partly built list.
                            _apps = apps;
                        }
                    }
                }
                return _apps;
            }
        }

        /// <summary>
        /// Returns the ProductId of the first cached app whose AppId equals appId; with no match
        /// First throws InvalidOperationException.
        /// </summary>
        public string GetProductIdByAppId(string appId)
        {
            return Apps.First(o => o["AppId"].ToString() == appId)["ProductId"];
        }

        /// <summary>
        /// Reads the local license file and returns its card number and key. The folder comes from
        /// a registry install path plus a DESKTOP subfolder. A missing file or an empty decrypted
        /// text returns an empty LicenseInfo. JSON errors are wrapped in a BusinessException,
        /// logged by the outer catch, and end with the LicenseInfo returned anyway. File access
        /// errors are not caught here and reach the caller.
        /// </summary>
        public LicenseInfo ReadLicense()
        {
            var path = RegistryData.GetRegistryData(Registry.LocalMachine, "SOFTWARE\\SELSARO\\WF\\V8.520\\Install", "CurrentInstPath") + "\\DESKTOP\\";
            string content;
            var license = new LicenseInfo();
            try
            {
                new StringBuilder();
                // The registry path always ends in the DESKTOP folder, so the file name is
                // appended; the check only matters if the path already names the file.
                if (!path.Contains("license.lanmeria"))
                {
                    path = Path.Combine(path, "license.lanmeria");
                }
                var fileInfo = new FileInfo(path);
                // The timestamp is refreshed before the existence check, so it changes on every
                // call even when the file is absent.
                LicenseFileLastWriteTime = fileInfo.LastWriteTime.ToString();
                if (File.Exists(path))
                {
                    var str = string.Empty;
                    lock (_obj)
                    {
                        // FileShare.ReadWrite lets another process keep the file open for writing
                        // while it is read; the static lock keeps reads inside this process one at
                        // a time.
                        using (var f = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (var sr = new StreamReader(f, Encoding.UTF8))
                            {
                                str = sr.ReadToEnd();
                            }
                        }
                    }
                    // The content is split on a four-character separator and only the first
                    // segment is decrypted; any later segments are ignored.
                    var allContents = str.Split(new[] { "@@@@" }, StringSplitOptions.None);
                    content = CloudDecrypto(allContents[0]);
                    try
                    {
                        // CloudDecrypto returns "" on any decryption failure, so a damaged file
                        // ends here with an empty license and no exception.
                        if (string.IsNullOrEmpty(content))
                        {
                            return license;
                        }

                        dynamic dic;
                        try
                        {
                            dic = JSONParser.Dynamic(content);
                        }
                        catch (Exception ex)
                        {
                            // The exception object built here is not thrown; the original
                            // exception is rethrown and then caught by the enclosing catch.
                            new BusinessException("1007", "license内容json反序列化出错", "", "");
                            throw ex;
                        }
                        // cardNo and cdKey are read through dynamic members of the parsed JSON.
                        license.CardNo = dic.cardNo;
                        license.CDKey = dic.cdKey;
                    }
                    catch (Exception ex)
                    {
                        LoggerAdapter.Error("解析授权内容异常", ex);
                        // Any parse or member error is logged and rethrown as BusinessException
                        // code 1009, which the outer catch logs again before returning.
                        throw new BusinessException("1009", "解析授权内容异常", "", "");
                    }
                }
            }
            catch (BusinessException ex)
            {
                LoggerAdapter.Error("解析授权内容异常", ex);
            }

            return license;
        }

        /// <summary>
        /// Set only by ReadLicense, holding the file's last write time as text from the most recent
        /// call.
        /// </summary>
        public string LicenseFileLastWriteTime { get; private set; }

        /// <summary>
        /// Decrypts one base64 segment with RSA using the public modulus CSPConstant.RSA_M and a
        /// base64 exponent literal, then decodes the bytes as UTF-8. Null or empty input is
        /// returned unchanged, and any failure is logged and yields "".
        /// </summary>
        private string CloudDecrypto(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            try
            {
                byte[] n = Convert.FromBase64String(CSPConstant.RSA_M);
                byte[] e = Convert.FromBase64String("AQAB");
                // Invalid base64 throws FormatException here and is handled by the catch, giving
                // "".
                byte[] by = Convert.FromBase64String(str);

                string content = Encoding.UTF8.GetString(RSA.DecryptByPublicKey(by, n, e));
                // Success is logged at Info level without the decrypted content.
                LoggerAdapter.Info("解密license内容成功");

                return content;
            }
            catch (Exception ex)
            {
                LoggerAdapter.Error("授权文件内容异常，解密出错", ex);
            }
            return "";
        }

    }
}
