namespace ObdeDor.SystemMedical
{
    /// <summary>
    /// Upload body for the system-polling create endpoint. Every property defaults to "", so fields
    /// that are never set are sent as empty strings.
    /// </summary>
    public class SystemPollingCreate
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string userid { get; set; } = "";
        /// <summary>
        /// 金蝶巡检序列号
        /// </summary>
        public string xj_number { get; set; } = "";
        /// <summary>
        /// 客户名称
        /// </summary>
        public string name { get; set; } = "";
        /// <summary>
        /// 服务商编码
        /// </summary>
        public string fwsbm { get; set; } = "";
        /// <summary>
        /// 联系人
        /// </summary>
        public string lxr { get; set; } = "";
        /// <summary>
        /// 联系电话
        /// </summary>
        public string lxdh { get; set; } = "";
        /// <summary>
        /// 客户对接人Email
        /// </summary>
        public string emaddre { get; set; } = "";
        /// <summary>
        /// 客户地址
        /// </summary>
        public string dwdz { get; set; } = "";
        /// <summary>
        /// 版本
        /// </summary>
        public string cpbb { get; set; } = "";

        /// <summary>
        /// 加密狗到期时间
        /// </summary>
        public string synx { get; set; } = "";
        /// <summary>
        /// 加密狗编号
        /// </summary>
        public string jmgh { get; set; } = "";
        /// <summary>
        /// 操作系统
        /// </summary>
        public string czxt { get; set; } = "";
        /// <summary>
        /// 内存
        /// </summary>
        public string nc { get; set; } = "";
        /// <summary>
        /// 服务器名
        /// </summary>
        public string fwqname { get; set; } = "";
        /// <summary>
        /// 产品安装目录
        /// </summary>
        public string cpazp { get; set; } = "";
        /// <summary>
        /// 产品所在磁盘C剩余空间
        /// </summary>
        public string carea { get; set; } = "";
        /// <summary>
        /// 产品安装目录所在磁盘剩余空间
        /// </summary>
        public string  azparea { get; set; } = "";
        /// <summary>
        /// 往来户数
        /// </summary>
        public string wlhj { get; set; } = "";
        /// <summary>
        /// 防病毒软件
        /// </summary>
        public string sffl { get; set; } = "";
        /// <summary>
        /// 数据库版本
        /// </summary>
        public string sqlbb { get; set; } = "";
        /// <summary>
        /// 账套总数
        /// </summary>
        public string zds { get; set; } = "";
        /// <summary>
        /// 登录方式
        /// </summary>
        public string ljfs { get; set; } = "";
        /// <summary>
        /// 服务器相加剩余空间
        /// </summary>
        public string fwqxjjy { get; set; } = "";
        /// <summary>
        /// 服务器是否正常运行
        /// </summary>
        public string fwqzrgl { get; set; } = "";
        /// <summary>
        /// 服务器是否有密码
        /// </summary>
        public string fwqdlkl { get; set; } = "";
        /// <summary>
        /// 数据库是否正常运行
        /// </summary>
        public string sqlzrgl { get; set; } = "";
        /// <summary>
        /// 数据库是否有密码
        /// </summary>
        public string sqldlkl { get; set; } = "";
        /// <summary>
        /// 产品用户数
        /// </summary>
        public string cpyhqx { get; set; } = "";
        /// <summary>
        /// 高敏安全产品是否安装
        /// </summary>
        public string gmaqcp { get; set; } = "";
        /// <summary>
        /// 是否自动备份
        /// </summary>
        public string zrbf { get; set; } = "";
        /// <summary>
        /// 数据备份路径
        /// </summary>
        public string  databflj { get; set; } = "";
        /// <summary>
        /// 备份方式 1.数据文件 2.压缩文件
        /// </summary>
        public string bffs { get; set; } = "";
        /// <summary>
        /// 备份频率
        /// </summary>
        public string bfpl { get; set; } = "";
        /// <summary>
        /// 备份数据保存时间  固定备份数据保存时间
        /// </summary>
        public string bfsjcs { get; set; } = "";
        /// <summary>
        /// 是否独立备份
        /// </summary>
        public string sfddbf { get; set; } = "";
        /// <summary>
        /// 数据备份相加剩余空间
        /// </summary>
        public string sjbfxjjy { get; set; } = "";
        /// <summary>
        /// 系统补丁
        /// </summary>
        public string xtbd { get; set; } = "";
        /// <summary>
        /// 产品补丁
        /// </summary>
        public string cpbd { get; set; } = "";
        /// <summary>
        /// 数据库补丁
        /// </summary>
        public string sdrj { get; set; } = "";
        /// <summary>
        /// 其它产品
        /// </summary>
        public string qtcp { get; set; } = "";
        /// <summary>
        /// 软件使用频率
        /// </summary>
        public string rjsypl { get; set; } = "";
        /// <summary>
        /// 服务器管理密码
        /// </summary>
        public string adminpass { get; set; } = "";
        /// <summary>
        /// 系统相加剩余空间
        /// </summary>
        public string xtxjjy { get; set; } = "";
        /// <summary>
        /// 历史最大磁盘
        /// </summary>
        public string lsjy { get; set; } = "";

        /// <summary>
        /// 故障人记录
        /// </summary>
        public string gzrj { get; set; } = "";

        /// <summary>
        /// 故障中心 列如热点 常规 下面的问题分类
        /// </summary>
        public string glzx { get; set; } = "";

        /// <summary>
        /// 指导人记录
        /// </summary>
        public string xxhpx { get; set; } = "";

        /// <summary>
        /// 系统内存相加剩余空间
        /// </summary>
        public string glxjjy { get; set; } = "";
        /// <summary>
        /// 磁盘最大磁盘容
        /// </summary>
        public string rxjt { get; set; } = "";

        /// <summary>
        /// 异常阶段 1.弹出机器人 2.体检报告
        /// </summary>
        public string ycjj { get; set; } = "";

        /// <summary>
        /// 系统剩余空间
        /// </summary>
        public string xcjj { get; set; } = "";

        /// <summary>
        /// 弹出机器人内容标题
        /// </summary>
        public string rytd { get; set; } = "";


        /// <summary>
        /// 弹出机器人内容
        /// </summary>
        public string xysd { get; set; } = "";

        /// <summary>
        /// 服务员
        /// </summary>
        public string fuwjy { get; set; } = "";
    }
}
