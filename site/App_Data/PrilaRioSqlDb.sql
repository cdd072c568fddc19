-- PrilaRioSqlDb：城市分类信息门户的 SQL Server 数据库（表、视图、存储过程、初始数据）
-- 代码经 ConnectionStrings[1] 访问本库；所有即席 SQL 经 sp_CustomProc 执行。
-- 每条语句以分号结束；不使用 GO、外键、索引。
-- 列的顺序：凡代码按下标读取（SELECT * 后 Rows[i][k]）之处，列序与代码一致；
-- 类型：代码 (byte) 转换 = tinyint，(int) = int，(bool) = bit，(DateTime) = datetime。
-- DEFAULT 只用于存储过程 INSERT 时不传、之后又按非空值读取的列。

-- ============================================================
-- 地区：省份、城市、区域
-- ============================================================

-- 省份（sp_Area_Province 参数序：provinceid, provincename, alphabet, pri, state）
CREATE TABLE [Area_Province] (
    [provinceid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [provincename] nvarchar(10) NOT NULL,
    [alphabet] varchar(20) NULL,
    [pri] tinyint NOT NULL,
    [state] tinyint NOT NULL
);

-- 城市：前五列与 CitySelects / MgmtCitySelects 的 "provinceid,cityid,cityname,spell,foreColor" 一致，
-- PageWriter.BuildHomePage 按下标读 [1] cityid (int)、[2] cityname、[3] spell
CREATE TABLE [Area_City] (
    [provinceid] int NOT NULL,
    [cityid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [cityname] nvarchar(20) NOT NULL,
    [spell] varchar(20) NOT NULL,
    [foreColor] varchar(20) NULL,
    [alphabet] varchar(20) NULL,
    [pri] tinyint NOT NULL,
    [state] tinyint NOT NULL
);

-- 区域（sp_Area_District 参数序：cityid, districtid, districtname, alphabet, pri）
CREATE TABLE [Area_District] (
    [cityid] int NOT NULL,
    [districtid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [districtname] nvarchar(20) NOT NULL,
    [alphabet] varchar(20) NULL,
    [pri] tinyint NOT NULL
);

-- ============================================================
-- 分类与交易类型
-- ============================================================

-- 一级分类（sp_Categories_A 参数序：aid, tit, dir, pri, spell, state）
-- aid：1 房产 realty，2 招聘/求职 recruit|hunting，3 跳骚市场 fleamarket，4 教育培训 edu，
--      5 车辆 vehicle，7 宠物 pet，17 文章 article，18-20 整合信息 integrated
-- spell：文章、整合信息的为后台 RootList「动态」链接的前缀（其后接 &bid=N）
CREATE TABLE [Categories_A] (
    [aid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tit] nvarchar(20) NOT NULL,
    [dir] varchar(20) NULL,
    [pri] tinyint NOT NULL,
    [spell] varchar(20) NULL,
    [state] tinyint NOT NULL
);

-- 二级分类：编辑表格 Cells[0] aid、[1] bid、[2] tit、[4] pri、[5] spell（[3] = trans）
-- trans：教育培训（aid 4）的大类按交易类型区分；RootList 调 sp_Categories_B 不传 trans，之后按 (byte) 读取
CREATE TABLE [Categories_B] (
    [aid] int NOT NULL,
    [bid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tit] nvarchar(50) NOT NULL,
    [trans] tinyint NOT NULL DEFAULT (0),
    [pri] tinyint NOT NULL,
    [spell] nvarchar(20) NULL
);

-- 三级分类：编辑表格 Cells[0] aid、[1] bid、[2] cid、[3] tit、[4] pri、[5] spell
CREATE TABLE [Categories_C] (
    [aid] int NOT NULL,
    [bid] int NOT NULL,
    [cid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tit] nvarchar(50) NOT NULL,
    [pri] tinyint NOT NULL,
    [spell] nvarchar(20) NULL
);

-- 交易类型：[0] (int) aid、[1] (byte) trans、[2] tit、[3] spell（= 表名/目录名）；sp_Trans 参数序 aid, trans, tit, spell, id, pri
CREATE TABLE [Trans] (
    [aid] int NOT NULL,
    [trans] tinyint NOT NULL,
    [tit] nvarchar(20) NOT NULL,
    [spell] varchar(30) NOT NULL,
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [pri] tinyint NOT NULL
);

-- ============================================================
-- 会员
-- ============================================================

-- 会员：MgmtUsers 分页读 userid..realtycount（按字段名）；update.aspx 显示 SELECT * 的各列
-- password = SHA1 大写十六进制（FormsAuthentication.HashPasswordForStoringInConfigFile(pwd,"SHA1")）
-- original：注册时不再写入（NULL），库中不留明文或可还原的密码
-- locked 按 (bool) 读取；signupdate/signincount/points 由 sp_SignUp 的 INSERT 省略
-- QQ 登录（sp_QQ_OAuth_SignUpAndSignIn）建立的会员没有登录名和密码，故二者可为空
CREATE TABLE [Users] (
    [userid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [username] nvarchar(20) NULL,
    [nickname] nvarchar(50) NULL,
    [gender] varchar(1) NULL,
    [usergroups] nvarchar(50) NULL,
    [priorities] varchar(20) NULL,
    [locked] bit NOT NULL DEFAULT (0),
    [points] int NOT NULL DEFAULT (0),
    [realtycount] int NULL,
    [name] nvarchar(20) NULL,
    [mobile] varchar(20) NULL,
    [tel] varchar(30) NULL,
    [qq] varchar(20) NULL,
    [signupdate] datetime NOT NULL DEFAULT (GETDATE()),
    [signupip] varchar(15) NULL,
    [signuplocation] nvarchar(20) NULL,
    [signupsys] varchar(255) NULL,
    [signindate] datetime NULL,
    [signinip] varchar(15) NULL,
    [signinlocation] nvarchar(20) NULL,
    [signinsys] varchar(255) NULL,
    [signincount] int NOT NULL DEFAULT (0),
    [qq_openid] char(32) NULL,
    [figureurl] nvarchar(255) NULL,
    [password] varchar(50) NULL,
    [original] nvarchar(50) NULL
);

-- 公司资料（向导 /wizard/users_company/）：每个会员一份，编号即会员编号（/company/{userid}.htm）；Company.Details 按下标读 [8] = 公司名称
CREATE TABLE [Users_Company] (
    [id] int NOT NULL PRIMARY KEY,
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [districtid] int NOT NULL,
    [type] tinyint NULL,
    [scale] tinyint NULL,
    [address] nvarchar(100) NULL,
    [website] varchar(100) NULL,
    [company] nvarchar(50) NULL,
    [introduce] ntext NULL,
    [name] nvarchar(20) NULL,
    [mobile] varchar(20) NULL,
    [tel] varchar(30) NULL,
    [fax] varchar(30) NULL,
    [email] varchar(50) NULL,
    [qq] varchar(20) NULL
);

CREATE TABLE [Users_Company_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 面试邀请/应聘记录（sp_Users_Company_Interviewee、sp_CompanyDeliverRequestToHunting_Interviewer 写入；
-- 公司邀请求职者时 recruit_id = 0）
CREATE TABLE [Users_Company_Interviewee] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [cityid] int NOT NULL,
    [interviewer_userid] int NOT NULL,
    [recruit_id] int NOT NULL,
    [interviewee_userid] int NOT NULL
);

-- 收藏夹（sp_User_Favorite 两种调用：userid,cityid,id,tit,url / userid,aid,bid,cid,id,tit,url）
CREATE TABLE [User_Favorite] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userid] int NOT NULL,
    [cityid] int NULL,
    [aid] int NULL,
    [bid] int NULL,
    [cid] int NULL,
    [tit] nvarchar(255) NOT NULL,
    [url] nvarchar(255) NOT NULL
);

-- ============================================================
-- 分类信息表（目录名 = 表名）及其图片表
-- 图片表：[0] igid、[1] src（向导 Images_Load 按下标读），id = 信息编号
-- districtid：区域（视图和详细页中名为 distid）
-- ============================================================

-- 房屋租售（aid 1）
CREATE TABLE [Realty] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [districtid] int NOT NULL,
    [trans] tinyint NOT NULL,
    [bid] int NOT NULL,
    [cid] int NOT NULL,
    [title] nvarchar(50) NOT NULL,
    [price] varchar(20) NULL,
    [agent] tinyint NOT NULL,
    [room] tinyint NULL,
    [hall] tinyint NULL,
    [toilet] tinyint NULL,
    [kitchen] tinyint NULL,
    [area] int NULL,
    [address] nvarchar(100) NULL,
    [content] ntext NULL,
    [name] nvarchar(20) NULL,
    [mobile] varchar(20) NULL,
    [tel] varchar(30) NULL,
    [qq] varchar(20) NULL,
    [hits] int NOT NULL DEFAULT (0),
    [pubdate] datetime NOT NULL DEFAULT (GETDATE())
);

CREATE TABLE [Realty_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 跳骚市场/二手物品（aid 3）
CREATE TABLE [FleaMarket] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [districtid] int NOT NULL,
    [trans] tinyint NOT NULL,
    [bid] int NOT NULL,
    [cid] int NOT NULL,
    [title] nvarchar(50) NOT NULL,
    [price] varchar(20) NULL,
    [agent] tinyint NOT NULL,
    [newold] tinyint NULL,
    [content] ntext NULL,
    [name] nvarchar(20) NULL,
    [mobile] varchar(20) NULL,
    [tel] varchar(30) NULL,
    [qq] varchar(20) NULL,
    [hits] int NOT NULL DEFAULT (0),
    [pubdate] datetime NOT NULL DEFAULT (GETDATE())
);

CREATE TABLE [FleaMarket_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 教育培训（aid 4）
CREATE TABLE [Edu] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [districtid] int NOT NULL,
    [trans] tinyint NOT NULL,
    [bid] int NOT NULL,
    [cid] int NOT NULL,
    [title] nvarchar(50) NOT NULL,
    [price] varchar(20) NULL,
    [agent] tinyint NOT NULL,
    [content] ntext NULL,
    [name] nvarchar(20) NULL,
    [mobile] varchar(20) NULL,
    [tel] varchar(30) NULL,
    [qq] varchar(20) NULL,
    [pubdate] datetime NOT NULL DEFAULT (GETDATE())
);

CREATE TABLE [Edu_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 车辆买卖（aid 5；bid 1 = 汽车，价格以“万”计）
CREATE TABLE [Vehicle] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [districtid] int NOT NULL,
    [trans] tinyint NOT NULL,
    [bid] int NOT NULL,
    [cid] int NOT NULL,
    [title] nvarchar(50) NOT NULL,
    [price] varchar(20) NULL,
    [agent] tinyint NOT NULL,
    [milliliter] varchar(20) NULL,
    [kilometre] varchar(20) NULL,
    [gearbox] nvarchar(10) NULL,
    [regtime] varchar(10) NULL,
    [color] nvarchar(10) NULL,
    [content] ntext NULL,
    [name] nvarchar(20) NULL,
    [mobile] varchar(20) NULL,
    [tel] varchar(30) NULL,
    [qq] varchar(20) NULL,
    [pubdate] datetime NOT NULL DEFAULT (GETDATE())
);

CREATE TABLE [Vehicle_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 宠物/宠物用品（aid 7；bid 32-34 显示新旧）
CREATE TABLE [Pet] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [districtid] int NOT NULL,
    [trans] tinyint NOT NULL,
    [bid] int NOT NULL,
    [cid] int NOT NULL,
    [title] nvarchar(50) NOT NULL,
    [price] varchar(20) NULL,
    [agent] tinyint NOT NULL,
    [newold] tinyint NULL,
    [content] ntext NULL,
    [name] nvarchar(20) NULL,
    [mobile] varchar(20) NULL,
    [tel] varchar(30) NULL,
    [qq] varchar(20) NULL,
    [pubdate] datetime NOT NULL DEFAULT (GETDATE())
);

CREATE TABLE [Pet_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 公司招聘（aid 2, trans 1）：salary、workyears、degree 按 (byte) 读取
CREATE TABLE [Recruit] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [districtid] int NOT NULL,
    [bid] int NOT NULL,
    [cid] int NOT NULL,
    [title] nvarchar(50) NOT NULL,
    [salary] tinyint NOT NULL,
    [workyears] tinyint NOT NULL,
    [degree] tinyint NOT NULL,
    [content] ntext NULL,
    [name] nvarchar(20) NULL,
    [mobile] varchar(20) NULL,
    [tel] varchar(30) NULL,
    [qq] varchar(20) NULL,
    [pubdate] datetime NOT NULL DEFAULT (GETDATE())
);

CREATE TABLE [Recruit_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 个人求职/简历（aid 2, trans 2；每个会员一份，编号即会员编号，详细页 /hunting/{userid}.htm）
CREATE TABLE [Hunting] (
    [id] int NOT NULL PRIMARY KEY,
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [districtid] int NOT NULL,
    [bid] int NOT NULL,
    [cid] int NOT NULL,
    [title] nvarchar(50) NOT NULL,
    [name] nvarchar(20) NULL,
    [sex] nvarchar(2) NULL,
    [age] tinyint NULL,
    [degree] tinyint NOT NULL,
    [workyears] tinyint NOT NULL,
    [salary] tinyint NOT NULL,
    [introduce] ntext NULL,
    [eduexperience] ntext NULL,
    [workexperience] ntext NULL,
    [content] ntext NULL,
    [mobile] varchar(20) NULL,
    [tel] varchar(30) NULL,
    [email] varchar(50) NULL,
    [qq] varchar(20) NULL,
    [website] varchar(100) NULL,
    [pubdate] datetime NOT NULL DEFAULT (GETDATE())
);

CREATE TABLE [Hunting_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 文章（aid 17）：列序同 sp_Article 参数序（userid..cssText），hits 最后（sp_Article 不传）
-- 详细页按下标读 [5] aid、[6] bid、[7] cid、[9] 标题（前置 atit, btit, ctit 三列时）
CREATE TABLE [Article] (
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [aid] int NOT NULL,
    [bid] int NOT NULL,
    [cid] int NOT NULL,
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tit] nvarchar(50) NOT NULL,
    [source] nvarchar(255) NULL,
    [author] nvarchar(10) NULL,
    [src] nvarchar(255) NULL,
    [summary] nvarchar(100) NULL,
    [content] ntext NULL,
    [pri] tinyint NOT NULL,
    [pubdate] datetime NOT NULL,
    [alphabet] nvarchar(1) NULL,
    [foreColor] nvarchar(20) NULL,
    [backColor] nvarchar(20) NULL,
    [fontBold] bit NOT NULL,
    [cssText] nvarchar(255) NULL,
    [hits] int NOT NULL DEFAULT (0)
);

CREATE TABLE [Article_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 整合信息（aid 18-20；20 = 专题，[10] url 为专题链接）：列序同 sp_Integrated 参数序，hits 最后
CREATE TABLE [Integrated] (
    [userid] int NOT NULL,
    [cityid] int NOT NULL,
    [aid] int NOT NULL,
    [bid] int NOT NULL,
    [cid] int NOT NULL,
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tit] nvarchar(50) NOT NULL,
    [url] nvarchar(255) NULL,
    [src] nvarchar(255) NULL,
    [pri] tinyint NOT NULL,
    [pubdate] datetime NOT NULL,
    [bakdate] datetime NULL,
    [alphabet] varchar(1) NULL,
    [foreColor] varchar(20) NULL,
    [backColor] varchar(20) NULL,
    [fontBold] bit NOT NULL,
    [cssText] varchar(255) NULL,
    [summary] nvarchar(100) NULL,
    [content] ntext NULL,
    [hits] int NOT NULL DEFAULT (0)
);

CREATE TABLE [Integrated_Images] (
    [igid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [src] varchar(255) NOT NULL,
    [id] int NOT NULL,
    [tit] nvarchar(50) NULL
);

-- 列说明（MS_Description）：发布向导保存的表，生成存储过程页（/_sa/CreateStoreProcedure/）按 ::fn_ListExtendedProperty 读取
EXEC sp_addextendedproperty N'MS_Description', N'编号', 'user', 'dbo', 'table', 'Realty', 'column', 'id';
EXEC sp_addextendedproperty N'MS_Description', N'会员', 'user', 'dbo', 'table', 'Realty', 'column', 'userid';
EXEC sp_addextendedproperty N'MS_Description', N'城市', 'user', 'dbo', 'table', 'Realty', 'column', 'cityid';
EXEC sp_addextendedproperty N'MS_Description', N'区域', 'user', 'dbo', 'table', 'Realty', 'column', 'districtid';
EXEC sp_addextendedproperty N'MS_Description', N'类型', 'user', 'dbo', 'table', 'Realty', 'column', 'trans';
EXEC sp_addextendedproperty N'MS_Description', N'分类', 'user', 'dbo', 'table', 'Realty', 'column', 'bid';
EXEC sp_addextendedproperty N'MS_Description', N'小类', 'user', 'dbo', 'table', 'Realty', 'column', 'cid';
EXEC sp_addextendedproperty N'MS_Description', N'标题', 'user', 'dbo', 'table', 'Realty', 'column', 'title';
EXEC sp_addextendedproperty N'MS_Description', N'价格', 'user', 'dbo', 'table', 'Realty', 'column', 'price';
EXEC sp_addextendedproperty N'MS_Description', N'来源', 'user', 'dbo', 'table', 'Realty', 'column', 'agent';
EXEC sp_addextendedproperty N'MS_Description', N'室', 'user', 'dbo', 'table', 'Realty', 'column', 'room';
EXEC sp_addextendedproperty N'MS_Description', N'厅', 'user', 'dbo', 'table', 'Realty', 'column', 'hall';
EXEC sp_addextendedproperty N'MS_Description', N'卫', 'user', 'dbo', 'table', 'Realty', 'column', 'toilet';
EXEC sp_addextendedproperty N'MS_Description', N'厨', 'user', 'dbo', 'table', 'Realty', 'column', 'kitchen';
EXEC sp_addextendedproperty N'MS_Description', N'面积', 'user', 'dbo', 'table', 'Realty', 'column', 'area';
EXEC sp_addextendedproperty N'MS_Description', N'地址', 'user', 'dbo', 'table', 'Realty', 'column', 'address';
EXEC sp_addextendedproperty N'MS_Description', N'描述', 'user', 'dbo', 'table', 'Realty', 'column', 'content';
EXEC sp_addextendedproperty N'MS_Description', N'联系人', 'user', 'dbo', 'table', 'Realty', 'column', 'name';
EXEC sp_addextendedproperty N'MS_Description', N'手机', 'user', 'dbo', 'table', 'Realty', 'column', 'mobile';
EXEC sp_addextendedproperty N'MS_Description', N'电话', 'user', 'dbo', 'table', 'Realty', 'column', 'tel';
EXEC sp_addextendedproperty N'MS_Description', N'QQ', 'user', 'dbo', 'table', 'Realty', 'column', 'qq';
EXEC sp_addextendedproperty N'MS_Description', N'点击', 'user', 'dbo', 'table', 'Realty', 'column', 'hits';
EXEC sp_addextendedproperty N'MS_Description', N'发布时间', 'user', 'dbo', 'table', 'Realty', 'column', 'pubdate';
EXEC sp_addextendedproperty N'MS_Description', N'编号', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'id';
EXEC sp_addextendedproperty N'MS_Description', N'会员', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'userid';
EXEC sp_addextendedproperty N'MS_Description', N'城市', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'cityid';
EXEC sp_addextendedproperty N'MS_Description', N'区域', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'districtid';
EXEC sp_addextendedproperty N'MS_Description', N'类型', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'trans';
EXEC sp_addextendedproperty N'MS_Description', N'分类', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'bid';
EXEC sp_addextendedproperty N'MS_Description', N'小类', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'cid';
EXEC sp_addextendedproperty N'MS_Description', N'标题', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'title';
EXEC sp_addextendedproperty N'MS_Description', N'价格', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'price';
EXEC sp_addextendedproperty N'MS_Description', N'来源', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'agent';
EXEC sp_addextendedproperty N'MS_Description', N'新旧', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'newold';
EXEC sp_addextendedproperty N'MS_Description', N'描述', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'content';
EXEC sp_addextendedproperty N'MS_Description', N'联系人', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'name';
EXEC sp_addextendedproperty N'MS_Description', N'手机', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'mobile';
EXEC sp_addextendedproperty N'MS_Description', N'电话', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'tel';
EXEC sp_addextendedproperty N'MS_Description', N'QQ', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'qq';
EXEC sp_addextendedproperty N'MS_Description', N'点击', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'hits';
EXEC sp_addextendedproperty N'MS_Description', N'发布时间', 'user', 'dbo', 'table', 'FleaMarket', 'column', 'pubdate';
EXEC sp_addextendedproperty N'MS_Description', N'编号', 'user', 'dbo', 'table', 'Edu', 'column', 'id';
EXEC sp_addextendedproperty N'MS_Description', N'会员', 'user', 'dbo', 'table', 'Edu', 'column', 'userid';
EXEC sp_addextendedproperty N'MS_Description', N'城市', 'user', 'dbo', 'table', 'Edu', 'column', 'cityid';
EXEC sp_addextendedproperty N'MS_Description', N'区域', 'user', 'dbo', 'table', 'Edu', 'column', 'districtid';
EXEC sp_addextendedproperty N'MS_Description', N'类型', 'user', 'dbo', 'table', 'Edu', 'column', 'trans';
EXEC sp_addextendedproperty N'MS_Description', N'分类', 'user', 'dbo', 'table', 'Edu', 'column', 'bid';
EXEC sp_addextendedproperty N'MS_Description', N'小类', 'user', 'dbo', 'table', 'Edu', 'column', 'cid';
EXEC sp_addextendedproperty N'MS_Description', N'标题', 'user', 'dbo', 'table', 'Edu', 'column', 'title';
EXEC sp_addextendedproperty N'MS_Description', N'价格', 'user', 'dbo', 'table', 'Edu', 'column', 'price';
EXEC sp_addextendedproperty N'MS_Description', N'来源', 'user', 'dbo', 'table', 'Edu', 'column', 'agent';
EXEC sp_addextendedproperty N'MS_Description', N'描述', 'user', 'dbo', 'table', 'Edu', 'column', 'content';
EXEC sp_addextendedproperty N'MS_Description', N'联系人', 'user', 'dbo', 'table', 'Edu', 'column', 'name';
EXEC sp_addextendedproperty N'MS_Description', N'手机', 'user', 'dbo', 'table', 'Edu', 'column', 'mobile';
EXEC sp_addextendedproperty N'MS_Description', N'电话', 'user', 'dbo', 'table', 'Edu', 'column', 'tel';
EXEC sp_addextendedproperty N'MS_Description', N'QQ', 'user', 'dbo', 'table', 'Edu', 'column', 'qq';
EXEC sp_addextendedproperty N'MS_Description', N'发布时间', 'user', 'dbo', 'table', 'Edu', 'column', 'pubdate';
EXEC sp_addextendedproperty N'MS_Description', N'编号', 'user', 'dbo', 'table', 'Vehicle', 'column', 'id';
EXEC sp_addextendedproperty N'MS_Description', N'会员', 'user', 'dbo', 'table', 'Vehicle', 'column', 'userid';
EXEC sp_addextendedproperty N'MS_Description', N'城市', 'user', 'dbo', 'table', 'Vehicle', 'column', 'cityid';
EXEC sp_addextendedproperty N'MS_Description', N'区域', 'user', 'dbo', 'table', 'Vehicle', 'column', 'districtid';
EXEC sp_addextendedproperty N'MS_Description', N'类型', 'user', 'dbo', 'table', 'Vehicle', 'column', 'trans';
EXEC sp_addextendedproperty N'MS_Description', N'分类', 'user', 'dbo', 'table', 'Vehicle', 'column', 'bid';
EXEC sp_addextendedproperty N'MS_Description', N'小类', 'user', 'dbo', 'table', 'Vehicle', 'column', 'cid';
EXEC sp_addextendedproperty N'MS_Description', N'标题', 'user', 'dbo', 'table', 'Vehicle', 'column', 'title';
EXEC sp_addextendedproperty N'MS_Description', N'价格', 'user', 'dbo', 'table', 'Vehicle', 'column', 'price';
EXEC sp_addextendedproperty N'MS_Description', N'来源', 'user', 'dbo', 'table', 'Vehicle', 'column', 'agent';
EXEC sp_addextendedproperty N'MS_Description', N'排量', 'user', 'dbo', 'table', 'Vehicle', 'column', 'milliliter';
EXEC sp_addextendedproperty N'MS_Description', N'里程', 'user', 'dbo', 'table', 'Vehicle', 'column', 'kilometre';
EXEC sp_addextendedproperty N'MS_Description', N'变速箱', 'user', 'dbo', 'table', 'Vehicle', 'column', 'gearbox';
EXEC sp_addextendedproperty N'MS_Description', N'上牌时间', 'user', 'dbo', 'table', 'Vehicle', 'column', 'regtime';
EXEC sp_addextendedproperty N'MS_Description', N'颜色', 'user', 'dbo', 'table', 'Vehicle', 'column', 'color';
EXEC sp_addextendedproperty N'MS_Description', N'描述', 'user', 'dbo', 'table', 'Vehicle', 'column', 'content';
EXEC sp_addextendedproperty N'MS_Description', N'联系人', 'user', 'dbo', 'table', 'Vehicle', 'column', 'name';
EXEC sp_addextendedproperty N'MS_Description', N'手机', 'user', 'dbo', 'table', 'Vehicle', 'column', 'mobile';
EXEC sp_addextendedproperty N'MS_Description', N'电话', 'user', 'dbo', 'table', 'Vehicle', 'column', 'tel';
EXEC sp_addextendedproperty N'MS_Description', N'QQ', 'user', 'dbo', 'table', 'Vehicle', 'column', 'qq';
EXEC sp_addextendedproperty N'MS_Description', N'发布时间', 'user', 'dbo', 'table', 'Vehicle', 'column', 'pubdate';
EXEC sp_addextendedproperty N'MS_Description', N'编号', 'user', 'dbo', 'table', 'Pet', 'column', 'id';
EXEC sp_addextendedproperty N'MS_Description', N'会员', 'user', 'dbo', 'table', 'Pet', 'column', 'userid';
EXEC sp_addextendedproperty N'MS_Description', N'城市', 'user', 'dbo', 'table', 'Pet', 'column', 'cityid';
EXEC sp_addextendedproperty N'MS_Description', N'区域', 'user', 'dbo', 'table', 'Pet', 'column', 'districtid';
EXEC sp_addextendedproperty N'MS_Description', N'类型', 'user', 'dbo', 'table', 'Pet', 'column', 'trans';
EXEC sp_addextendedproperty N'MS_Description', N'分类', 'user', 'dbo', 'table', 'Pet', 'column', 'bid';
EXEC sp_addextendedproperty N'MS_Description', N'小类', 'user', 'dbo', 'table', 'Pet', 'column', 'cid';
EXEC sp_addextendedproperty N'MS_Description', N'标题', 'user', 'dbo', 'table', 'Pet', 'column', 'title';
EXEC sp_addextendedproperty N'MS_Description', N'价格', 'user', 'dbo', 'table', 'Pet', 'column', 'price';
EXEC sp_addextendedproperty N'MS_Description', N'来源', 'user', 'dbo', 'table', 'Pet', 'column', 'agent';
EXEC sp_addextendedproperty N'MS_Description', N'新旧', 'user', 'dbo', 'table', 'Pet', 'column', 'newold';
EXEC sp_addextendedproperty N'MS_Description', N'描述', 'user', 'dbo', 'table', 'Pet', 'column', 'content';
EXEC sp_addextendedproperty N'MS_Description', N'联系人', 'user', 'dbo', 'table', 'Pet', 'column', 'name';
EXEC sp_addextendedproperty N'MS_Description', N'手机', 'user', 'dbo', 'table', 'Pet', 'column', 'mobile';
EXEC sp_addextendedproperty N'MS_Description', N'电话', 'user', 'dbo', 'table', 'Pet', 'column', 'tel';
EXEC sp_addextendedproperty N'MS_Description', N'QQ', 'user', 'dbo', 'table', 'Pet', 'column', 'qq';
EXEC sp_addextendedproperty N'MS_Description', N'发布时间', 'user', 'dbo', 'table', 'Pet', 'column', 'pubdate';
EXEC sp_addextendedproperty N'MS_Description', N'编号', 'user', 'dbo', 'table', 'Recruit', 'column', 'id';
EXEC sp_addextendedproperty N'MS_Description', N'会员', 'user', 'dbo', 'table', 'Recruit', 'column', 'userid';
EXEC sp_addextendedproperty N'MS_Description', N'城市', 'user', 'dbo', 'table', 'Recruit', 'column', 'cityid';
EXEC sp_addextendedproperty N'MS_Description', N'区域', 'user', 'dbo', 'table', 'Recruit', 'column', 'districtid';
EXEC sp_addextendedproperty N'MS_Description', N'职位类别', 'user', 'dbo', 'table', 'Recruit', 'column', 'bid';
EXEC sp_addextendedproperty N'MS_Description', N'小类', 'user', 'dbo', 'table', 'Recruit', 'column', 'cid';
EXEC sp_addextendedproperty N'MS_Description', N'职位名称', 'user', 'dbo', 'table', 'Recruit', 'column', 'title';
EXEC sp_addextendedproperty N'MS_Description', N'月薪', 'user', 'dbo', 'table', 'Recruit', 'column', 'salary';
EXEC sp_addextendedproperty N'MS_Description', N'工作年限', 'user', 'dbo', 'table', 'Recruit', 'column', 'workyears';
EXEC sp_addextendedproperty N'MS_Description', N'学历', 'user', 'dbo', 'table', 'Recruit', 'column', 'degree';
EXEC sp_addextendedproperty N'MS_Description', N'职位描述', 'user', 'dbo', 'table', 'Recruit', 'column', 'content';
EXEC sp_addextendedproperty N'MS_Description', N'联系人', 'user', 'dbo', 'table', 'Recruit', 'column', 'name';
EXEC sp_addextendedproperty N'MS_Description', N'手机', 'user', 'dbo', 'table', 'Recruit', 'column', 'mobile';
EXEC sp_addextendedproperty N'MS_Description', N'电话', 'user', 'dbo', 'table', 'Recruit', 'column', 'tel';
EXEC sp_addextendedproperty N'MS_Description', N'QQ', 'user', 'dbo', 'table', 'Recruit', 'column', 'qq';
EXEC sp_addextendedproperty N'MS_Description', N'发布时间', 'user', 'dbo', 'table', 'Recruit', 'column', 'pubdate';
EXEC sp_addextendedproperty N'MS_Description', N'编号', 'user', 'dbo', 'table', 'Hunting', 'column', 'id';
EXEC sp_addextendedproperty N'MS_Description', N'会员', 'user', 'dbo', 'table', 'Hunting', 'column', 'userid';
EXEC sp_addextendedproperty N'MS_Description', N'城市', 'user', 'dbo', 'table', 'Hunting', 'column', 'cityid';
EXEC sp_addextendedproperty N'MS_Description', N'区域', 'user', 'dbo', 'table', 'Hunting', 'column', 'districtid';
EXEC sp_addextendedproperty N'MS_Description', N'求职类别', 'user', 'dbo', 'table', 'Hunting', 'column', 'bid';
EXEC sp_addextendedproperty N'MS_Description', N'小类', 'user', 'dbo', 'table', 'Hunting', 'column', 'cid';
EXEC sp_addextendedproperty N'MS_Description', N'求职意向', 'user', 'dbo', 'table', 'Hunting', 'column', 'title';
EXEC sp_addextendedproperty N'MS_Description', N'姓名', 'user', 'dbo', 'table', 'Hunting', 'column', 'name';
EXEC sp_addextendedproperty N'MS_Description', N'性别', 'user', 'dbo', 'table', 'Hunting', 'column', 'sex';
EXEC sp_addextendedproperty N'MS_Description', N'年龄', 'user', 'dbo', 'table', 'Hunting', 'column', 'age';
EXEC sp_addextendedproperty N'MS_Description', N'学历', 'user', 'dbo', 'table', 'Hunting', 'column', 'degree';
EXEC sp_addextendedproperty N'MS_Description', N'工作年限', 'user', 'dbo', 'table', 'Hunting', 'column', 'workyears';
EXEC sp_addextendedproperty N'MS_Description', N'月薪', 'user', 'dbo', 'table', 'Hunting', 'column', 'salary';
EXEC sp_addextendedproperty N'MS_Description', N'个人简介', 'user', 'dbo', 'table', 'Hunting', 'column', 'introduce';
EXEC sp_addextendedproperty N'MS_Description', N'教育背景', 'user', 'dbo', 'table', 'Hunting', 'column', 'eduexperience';
EXEC sp_addextendedproperty N'MS_Description', N'工作经验', 'user', 'dbo', 'table', 'Hunting', 'column', 'workexperience';
EXEC sp_addextendedproperty N'MS_Description', N'其他', 'user', 'dbo', 'table', 'Hunting', 'column', 'content';
EXEC sp_addextendedproperty N'MS_Description', N'手机', 'user', 'dbo', 'table', 'Hunting', 'column', 'mobile';
EXEC sp_addextendedproperty N'MS_Description', N'电话', 'user', 'dbo', 'table', 'Hunting', 'column', 'tel';
EXEC sp_addextendedproperty N'MS_Description', N'Email', 'user', 'dbo', 'table', 'Hunting', 'column', 'email';
EXEC sp_addextendedproperty N'MS_Description', N'QQ', 'user', 'dbo', 'table', 'Hunting', 'column', 'qq';
EXEC sp_addextendedproperty N'MS_Description', N'个人主页', 'user', 'dbo', 'table', 'Hunting', 'column', 'website';
EXEC sp_addextendedproperty N'MS_Description', N'发布时间', 'user', 'dbo', 'table', 'Hunting', 'column', 'pubdate';
EXEC sp_addextendedproperty N'MS_Description', N'编号', 'user', 'dbo', 'table', 'Users_Company', 'column', 'id';
EXEC sp_addextendedproperty N'MS_Description', N'会员', 'user', 'dbo', 'table', 'Users_Company', 'column', 'userid';
EXEC sp_addextendedproperty N'MS_Description', N'城市', 'user', 'dbo', 'table', 'Users_Company', 'column', 'cityid';
EXEC sp_addextendedproperty N'MS_Description', N'区域', 'user', 'dbo', 'table', 'Users_Company', 'column', 'districtid';
EXEC sp_addextendedproperty N'MS_Description', N'性质', 'user', 'dbo', 'table', 'Users_Company', 'column', 'type';
EXEC sp_addextendedproperty N'MS_Description', N'规模', 'user', 'dbo', 'table', 'Users_Company', 'column', 'scale';
EXEC sp_addextendedproperty N'MS_Description', N'地址', 'user', 'dbo', 'table', 'Users_Company', 'column', 'address';
EXEC sp_addextendedproperty N'MS_Description', N'网址', 'user', 'dbo', 'table', 'Users_Company', 'column', 'website';
EXEC sp_addextendedproperty N'MS_Description', N'公司名称', 'user', 'dbo', 'table', 'Users_Company', 'column', 'company';
EXEC sp_addextendedproperty N'MS_Description', N'公司简介', 'user', 'dbo', 'table', 'Users_Company', 'column', 'introduce';
EXEC sp_addextendedproperty N'MS_Description', N'联系人', 'user', 'dbo', 'table', 'Users_Company', 'column', 'name';
EXEC sp_addextendedproperty N'MS_Description', N'手机', 'user', 'dbo', 'table', 'Users_Company', 'column', 'mobile';
EXEC sp_addextendedproperty N'MS_Description', N'电话', 'user', 'dbo', 'table', 'Users_Company', 'column', 'tel';
EXEC sp_addextendedproperty N'MS_Description', N'传真', 'user', 'dbo', 'table', 'Users_Company', 'column', 'fax';
EXEC sp_addextendedproperty N'MS_Description', N'Email', 'user', 'dbo', 'table', 'Users_Company', 'column', 'email';
EXEC sp_addextendedproperty N'MS_Description', N'QQ', 'user', 'dbo', 'table', 'Users_Company', 'column', 'qq';

-- ============================================================
-- 视图
-- ============================================================

-- 分页列表（Realty.Default.GetPaging）："userid,trans,bid,id,title,agent,price,pubdate"
-- 之后为查询条件列：cityid, distid, cid, room|newold
CREATE VIEW [v_realty] AS
SELECT [userid], [trans], [bid], [id], [title], [agent], [price], [pubdate],
       [cityid], [districtid] AS [distid], [cid], [room]
FROM [Realty];

CREATE VIEW [v_fleamarket] AS
SELECT [userid], [trans], [bid], [id], [title], [agent], [price], [pubdate],
       [cityid], [districtid] AS [distid], [cid], [newold]
FROM [FleaMarket];

CREATE VIEW [v_edu] AS
SELECT [userid], [trans], [bid], [id], [title], [agent], [price], [pubdate],
       [cityid], [districtid] AS [distid], [cid]
FROM [Edu];

CREATE VIEW [v_vehicle] AS
SELECT [userid], [trans], [bid], [id], [title], [agent], [price], [pubdate],
       [cityid], [districtid] AS [distid], [cid]
FROM [Vehicle];

CREATE VIEW [v_pet] AS
SELECT [userid], [trans], [bid], [id], [title], [agent], [price], [pubdate],
       [cityid], [districtid] AS [distid], [cid], [newold]
FROM [Pet];

-- 会员中心（/_su/，v_ + Trans.spell）："id,title,pubdate"，条件 userid, cityid
CREATE VIEW [v_recruit] AS
SELECT [id], [title], [pubdate], [userid], [cityid]
FROM [Recruit];

CREATE VIEW [v_hunting] AS
SELECT [id], [title], [pubdate], [userid], [cityid]
FROM [Hunting];

-- 招聘列表（Recruit.Default）："districtname,company,userid,id,title,salary,pubdate"
-- 条件：cityid, userid, title, distid, bid, cid, salary, workyears
CREATE VIEW [v_recruit_Paging] AS
SELECT d.[districtname], u.[company], r.[userid], r.[id], r.[title], r.[salary], r.[pubdate],
       r.[cityid], r.[districtid] AS [distid], r.[bid], r.[cid], r.[workyears]
FROM [Recruit] AS r
LEFT JOIN [Area_District] AS d ON d.[districtid] = r.[districtid]
LEFT JOIN [Users_Company] AS u ON u.[userid] = r.[userid];

-- 求职列表（Hunting.Default）："userid,age,sex,title,salary,pubdate,btit,ctit,districtname"
-- 条件：cityid, userid, title, distid, bid, cid, salary, workyears
CREATE VIEW [v_Hunting_Paging] AS
SELECT h.[userid], h.[age], h.[sex], h.[title], h.[salary], h.[pubdate],
       b.[tit] AS [btit], c.[tit] AS [ctit], d.[districtname],
       h.[cityid], h.[districtid] AS [distid], h.[bid], h.[cid], h.[workyears]
FROM [Hunting] AS h
LEFT JOIN [Categories_B] AS b ON b.[bid] = h.[bid]
LEFT JOIN [Categories_C] AS c ON c.[cid] = h.[cid]
LEFT JOIN [Area_District] AS d ON d.[districtid] = h.[districtid];

-- ============================================================
-- 初始数据
-- ============================================================

-- 省份
SET IDENTITY_INSERT [Area_Province] ON;
INSERT INTO [Area_Province] ([provinceid], [provincename], [alphabet], [pri], [state]) VALUES (16, N'河南', 'H', 10, 1);
INSERT INTO [Area_Province] ([provinceid], [provincename], [alphabet], [pri], [state]) VALUES (1, N'北京', 'B', 9, 1);
SET IDENTITY_INSERT [Area_Province] OFF;

-- 城市（cityid 26 = 郑州 zz，WebPageBaseClass 的默认城市）
SET IDENTITY_INSERT [Area_City] ON;
INSERT INTO [Area_City] ([provinceid], [cityid], [cityname], [spell], [foreColor], [alphabet], [pri], [state]) VALUES (16, 26, N'郑州', 'zz', '', 'Z', 10, 1);
INSERT INTO [Area_City] ([provinceid], [cityid], [cityname], [spell], [foreColor], [alphabet], [pri], [state]) VALUES (16, 27, N'洛阳', 'ly', '', 'L', 9, 1);
INSERT INTO [Area_City] ([provinceid], [cityid], [cityname], [spell], [foreColor], [alphabet], [pri], [state]) VALUES (16, 28, N'开封', 'kf', '', 'K', 8, 1);
INSERT INTO [Area_City] ([provinceid], [cityid], [cityname], [spell], [foreColor], [alphabet], [pri], [state]) VALUES (1, 1, N'北京', 'bj', '', 'B', 7, 1);
SET IDENTITY_INSERT [Area_City] OFF;

-- 郑州的区域
SET IDENTITY_INSERT [Area_District] ON;
INSERT INTO [Area_District] ([cityid], [districtid], [districtname], [alphabet], [pri]) VALUES (26, 1, N'中原区', 'Z', 8);
INSERT INTO [Area_District] ([cityid], [districtid], [districtname], [alphabet], [pri]) VALUES (26, 2, N'二七区', 'E', 7);
INSERT INTO [Area_District] ([cityid], [districtid], [districtname], [alphabet], [pri]) VALUES (26, 3, N'管城回族区', 'G', 6);
INSERT INTO [Area_District] ([cityid], [districtid], [districtname], [alphabet], [pri]) VALUES (26, 4, N'金水区', 'J', 5);
INSERT INTO [Area_District] ([cityid], [districtid], [districtname], [alphabet], [pri]) VALUES (26, 5, N'上街区', 'S', 4);
INSERT INTO [Area_District] ([cityid], [districtid], [districtname], [alphabet], [pri]) VALUES (26, 6, N'惠济区', 'H', 3);
INSERT INTO [Area_District] ([cityid], [districtid], [districtname], [alphabet], [pri]) VALUES (26, 7, N'郑东新区', 'Z', 2);
INSERT INTO [Area_District] ([cityid], [districtid], [districtname], [alphabet], [pri]) VALUES (26, 8, N'高新区', 'G', 1);
SET IDENTITY_INSERT [Area_District] OFF;

-- 一级分类（aid 与 PageWriter.GetModuleFolderName 一致）
SET IDENTITY_INSERT [Categories_A] ON;
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (1, N'房产', 'realty', 20, 'fangchan', 1);
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (2, N'招聘求职', 'recruit', 19, 'zhaopin', 1);
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (3, N'跳骚市场', 'fleamarket', 18, 'tiaosao', 1);
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (4, N'教育培训', 'edu', 17, 'jiaoyu', 1);
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (5, N'车辆买卖', 'vehicle', 16, 'cheliang', 1);
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (7, N'宠物', 'pet', 15, 'chongwu', 1);
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (17, N'文章', 'article', 14, '/article/a17.htm?', 1);
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (18, N'生活资讯', 'integrated', 13, '/integrated/a18.htm?', 1);
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (19, N'商家电话', 'integrated', 12, '/integrated/a19.htm?', 1);
INSERT INTO [Categories_A] ([aid], [tit], [dir], [pri], [spell], [state]) VALUES (20, N'专题', 'integrated', 11, '/integrated/a20.htm?', 1);
SET IDENTITY_INSERT [Categories_A] OFF;

-- 二级分类（车辆 bid 1 = 汽车；宠物 bid 32-34 为用品类，显示新旧；教育培训按 trans 分家教/培训）
SET IDENTITY_INSERT [Categories_B] ON;
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (5, 1, N'二手汽车', 0, 4, N'qiche');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (5, 2, N'摩托车', 0, 3, N'motuoche');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (5, 3, N'电动车', 0, 2, N'diandongche');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (5, 4, N'自行车', 0, 1, N'zixingche');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (1, 5, N'住宅', 0, 6, N'zhuzhai');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (1, 6, N'公寓', 0, 5, N'gongyu');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (1, 7, N'别墅', 0, 4, N'bieshu');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (1, 8, N'商铺', 0, 3, N'shangpu');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (1, 9, N'写字楼', 0, 2, N'xiezilou');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (1, 10, N'厂房仓库', 0, 1, N'changfang');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (2, 11, N'计算机/互联网', 0, 5, N'jisuanji');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (2, 12, N'销售/市场', 0, 4, N'xiaoshou');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (2, 13, N'餐饮/酒店', 0, 3, N'canyin');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (2, 14, N'行政/文员', 0, 2, N'xingzheng');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (2, 15, N'普工/技工', 0, 1, N'pugong');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (3, 16, N'手机数码', 0, 5, N'shouji');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (3, 17, N'电脑配件', 0, 4, N'diannao');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (3, 18, N'家用电器', 0, 3, N'jiadian');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (3, 19, N'家具家居', 0, 2, N'jiaju');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (3, 20, N'服装鞋帽', 0, 1, N'fuzhuang');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (4, 21, N'小学家教', 1, 6, N'xiaoxue');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (4, 22, N'初中家教', 1, 5, N'chuzhong');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (4, 23, N'高中家教', 1, 4, N'gaozhong');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (4, 24, N'语言培训', 2, 3, N'yuyan');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (4, 25, N'电脑培训', 2, 2, N'diannaopeixun');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (4, 26, N'职业技能', 2, 1, N'zhiye');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (7, 27, N'狗狗', 0, 8, N'gougou');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (7, 28, N'猫猫', 0, 7, N'maomao');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (7, 29, N'观赏鱼', 0, 6, N'guanshangyu');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (7, 30, N'鸟类', 0, 5, N'niaolei');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (7, 31, N'其他宠物', 0, 4, N'qitachongwu');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (7, 32, N'宠物食品', 0, 3, N'shipin');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (7, 33, N'宠物玩具', 0, 2, N'wanju');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (7, 34, N'宠物用品', 0, 1, N'yongpin');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (17, 35, N'本地新闻', 0, 2, N'xinwen');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (17, 36, N'生活常识', 0, 1, N'changshi');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (18, 37, N'便民信息', 0, 1, N'bianmin');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (19, 38, N'常用电话', 0, 1, N'changyong');
INSERT INTO [Categories_B] ([aid], [bid], [tit], [trans], [pri], [spell]) VALUES (20, 39, N'本地专题', 0, 1, N'bendizhuanti');
SET IDENTITY_INSERT [Categories_B] OFF;

-- 三级分类
SET IDENTITY_INSERT [Categories_C] ON;
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (5, 1, 1, N'轿车', 4, N'jiaoche');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (5, 1, 2, N'越野车', 3, N'yueye');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (5, 1, 3, N'面包车', 2, N'mianbao');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (5, 1, 4, N'货车', 1, N'huoche');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (1, 5, 5, N'普通住宅', 3, N'putong');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (1, 5, 6, N'经济适用房', 2, N'jingji');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (1, 5, 7, N'学区房', 1, N'xuequ');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (1, 8, 8, N'临街门面', 2, N'linjie');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (1, 8, 9, N'商场铺位', 1, N'shangchang');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 11, 10, N'软件工程师', 3, N'ruanjian');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 11, 11, N'网页设计', 2, N'wangye');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 11, 12, N'网络管理', 1, N'wangluo');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 12, 13, N'销售代表', 2, N'xiaoshoudaibiao');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 12, 14, N'市场专员', 1, N'shichang');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 13, 15, N'服务员', 2, N'fuwuyuan');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 13, 16, N'厨师', 1, N'chushi');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 14, 17, N'文员', 2, N'wenyuan');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 14, 18, N'前台', 1, N'qiantai');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 15, 19, N'普工', 2, N'pugong');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (2, 15, 20, N'电工', 1, N'diangong');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (3, 16, 21, N'手机', 2, N'shouji');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (3, 16, 22, N'数码相机', 1, N'xiangji');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (3, 17, 23, N'笔记本电脑', 2, N'bijiben');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (3, 17, 24, N'台式电脑', 1, N'taishi');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (4, 21, 25, N'小学数学', 2, N'shuxue');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (4, 21, 26, N'小学英语', 1, N'yingyu');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (4, 24, 27, N'英语培训', 2, N'yingyupeixun');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (4, 24, 28, N'日语培训', 1, N'riyu');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (7, 27, 29, N'泰迪', 3, N'taidi');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (7, 27, 30, N'金毛', 2, N'jinmao');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (7, 27, 31, N'哈士奇', 1, N'hashiqi');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (7, 28, 32, N'波斯猫', 2, N'bosi');
INSERT INTO [Categories_C] ([aid], [bid], [cid], [tit], [pri], [spell]) VALUES (7, 28, 33, N'英国短毛猫', 1, N'yingduan');
SET IDENTITY_INSERT [Categories_C] OFF;

-- 交易类型（spell = 表名/目录名；招聘 trans 1 排在求职 trans 2 之前）
SET IDENTITY_INSERT [Trans] ON;
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (1, 1, N'出租', 'realty', 1, 15);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (1, 2, N'合租', 'realty', 2, 14);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (1, 3, N'求租', 'realty', 3, 13);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (1, 4, N'售房', 'realty', 4, 12);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (1, 5, N'购房', 'realty', 5, 11);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (2, 1, N'公司招聘', 'recruit', 6, 10);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (2, 2, N'个人求职', 'hunting', 7, 9);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (3, 1, N'转让', 'fleamarket', 8, 8);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (3, 2, N'求购', 'fleamarket', 9, 7);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (4, 1, N'家教', 'edu', 10, 6);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (4, 2, N'培训', 'edu', 11, 5);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (5, 1, N'出售', 'vehicle', 12, 4);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (5, 2, N'求购', 'vehicle', 13, 3);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (7, 1, N'出售', 'pet', 14, 2);
INSERT INTO [Trans] ([aid], [trans], [tit], [spell], [id], [pri]) VALUES (7, 2, N'求购', 'pet', 15, 1);
SET IDENTITY_INSERT [Trans] OFF;

-- 管理员：userid 1，登录名 admin，密码 admin
-- password = SHA1("admin") 大写十六进制（登录时代码以同样方式散列后比较）；original 为 NULL（同注册）
-- priorities '1'：Kernel 以 permission Cookie 含 1 或 2 判定管理权限
SET IDENTITY_INSERT [Users] ON;
INSERT INTO [Users] ([userid], [username], [nickname], [gender], [usergroups], [priorities], [locked], [points], [realtycount], [signupip], [signuplocation], [signupsys], [signincount], [password], [original]) VALUES (1, N'admin', N'管理员', '1', N'1', '1', 0, 0, 0, '127.0.0.1', N'本机', '', 0, 'D033E22AE348AEB5660FC2140AEC35850C4DA997', NULL);
SET IDENTITY_INSERT [Users] OFF;

-- ============================================================
-- 存储过程
-- ============================================================

-- 执行任意 SQL 文本（WebUti.SqlDatabase 的即席查询）；返回值 0 = 成功
-- 不设 NOCOUNT：ExecuteNonQueryReturnRowCount 读取受影响行数
CREATE PROCEDURE [sp_CustomProc]
    @query varchar(max)
AS
BEGIN
    EXEC(@query);
    RETURN 0;
END;

-- 分页（WebUti.SQLPagination.GetDataRows）：结果集 0 = 总行数，结果集 1 = 当前页数据
-- @queryCondition 为空时不加 WHERE；@orderByColumnName 为空时按主键 id 排序
CREATE PROCEDURE [sp_Pagination]
    @tableName varchar(255),
    @columnNames varchar(1000),
    @orderByColumnName varchar(255) = NULL,
    @PageSize int,
    @CurrentPage int,
    @Ascending bit,
    @queryCondition varchar(1500) = ''
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @where varchar(1600) = '';
    DECLARE @orderBy varchar(255) = 'id';
    DECLARE @direction varchar(5) = ' DESC';
    DECLARE @offset int = 0;
    DECLARE @sql varchar(max);
    IF LEN(ISNULL(@queryCondition, '')) > 0
    BEGIN
        SET @where = CONCAT(' WHERE (', @queryCondition, ')');
    END;
    IF LEN(ISNULL(@orderByColumnName, '')) > 0
    BEGIN
        SET @orderBy = @orderByColumnName;
    END;
    IF @Ascending = 1
    BEGIN
        SET @direction = ' ASC';
    END;
    SET @offset = (@CurrentPage - 1) * @PageSize;
    SET @sql = CONCAT('SELECT COUNT(*) FROM ', @tableName, @where, ';');
    EXEC(@sql);
    SET @sql = CONCAT('SELECT ', @columnNames, ' FROM ', @tableName, @where, ' ORDER BY ', @orderBy, @direction, ' OFFSET ', @offset, ' ROWS FETCH NEXT ', @PageSize, ' ROWS ONLY;');
    EXEC(@sql);
END;

-- 首页各栏目 (WebPageBaseClass.GetBodyReplaceCache, PageWriter.CreateHomePageFile):
-- 0 房产交易类别, 1 房产分类, 2 跳骚市场分类, 3 教育培训类别, 4 车辆分类, 5 宠物分类, 6 招聘分类, 7 求职分类
CREATE PROCEDURE [sp_Homepage_List]
    @cityid int,
    @cityname nvarchar(10)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT TOP 5 tit FROM [Trans] WHERE aid=1 ORDER BY trans;
    SELECT bid, tit FROM [Categories_B] WHERE aid=1 ORDER BY pri DESC, bid;
    SELECT bid, tit FROM [Categories_B] WHERE aid=3 ORDER BY pri DESC, bid;
    SELECT tit FROM [Trans] WHERE aid=4 ORDER BY trans;
    SELECT bid, tit FROM [Categories_B] WHERE aid=5 ORDER BY pri DESC, bid;
    SELECT bid, tit FROM [Categories_B] WHERE aid=7 ORDER BY pri DESC, bid;
    SELECT bid, tit FROM [Categories_B] WHERE aid=2 ORDER BY pri DESC, bid;
    SELECT bid, tit FROM [Categories_B] WHERE aid=2 ORDER BY pri DESC, bid;
END;

-- 会员: 账号是否已存在、注册、登录、密码校验 (Login.aspx.cs, Module/Backroom/engine.cs)
CREATE PROCEDURE [sp_UserNameExists]
    @username nvarchar(20)
AS
BEGIN
    SELECT userid FROM [Users] WHERE username=@username;
END;

-- 注册: 账号已存在时 @userid 为 0
CREATE PROCEDURE [sp_SignUp]
    @username nvarchar(20),
    @password varchar(50),
    @signupip varchar(15),
    @signuplocation nvarchar(20),
    @signupsys varchar(255),
    @gender varchar(1),
    @original nvarchar(50),
    @userid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF EXISTS (SELECT userid FROM [Users] WHERE username=@username)
    BEGIN
        SET @userid = 0;
        RETURN 0;
    END;
    INSERT INTO [Users] ([username], [nickname], [gender], [password], [original], [signupip], [signuplocation], [signupsys])
        VALUES (@username, @username, @gender, @password, @original, @signupip, @signuplocation, @signupsys);
    SET @userid = SCOPE_IDENTITY();
    RETURN 0;
END;

-- 登录: 账号或密码不对时不返回结果集；列: userid, usergroups, nickname, priorities(permission), locked
CREATE PROCEDURE [sp_SignIn]
    @username nvarchar(20),
    @password varchar(50),
    @signinip varchar(15),
    @signinlocation varchar(20),
    @signinsys varchar(255)
AS
BEGIN
    SET NOCOUNT ON;
    IF EXISTS (SELECT userid FROM [Users] WHERE username=@username AND password=@password)
    BEGIN
        UPDATE [Users] SET signindate=GETDATE(), signinip=@signinip, signinlocation=@signinlocation, signinsys=@signinsys, signincount=signincount+1
            WHERE username=@username AND password=@password;
        SELECT userid, usergroups, nickname, priorities, locked FROM [Users] WHERE username=@username AND password=@password;
    END;
END;

CREATE PROCEDURE [sp_PasswordExists]
    @userid int,
    @password nvarchar(50)
AS
BEGIN
    SELECT userid FROM [Users] WHERE userid=@userid AND password=@password;
END;

-- QQ 登录: 新的 openid 先注册，再登录；列名即 Kernel 读取的 Cookie 名 (locked 除外)
CREATE PROCEDURE [sp_QQ_OAuth_SignUpAndSignIn]
    @qq_openid char(32),
    @ip varchar(15),
    @iplocation nvarchar(20),
    @sysinfo varchar(255),
    @nickname nvarchar(50),
    @gender char(1),
    @figureurl nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON;
    IF NOT EXISTS (SELECT userid FROM [Users] WHERE qq_openid=@qq_openid)
    BEGIN
        INSERT INTO [Users] ([qq_openid], [nickname], [gender], [figureurl], [signupip], [signuplocation], [signupsys])
            VALUES (@qq_openid, @nickname, @gender, @figureurl, @ip, @iplocation, @sysinfo);
    END;
    UPDATE [Users] SET nickname=@nickname, gender=@gender, figureurl=@figureurl, signindate=GETDATE(), signinip=@ip,
        signinlocation=@iplocation, signinsys=@sysinfo, signincount=signincount+1 WHERE qq_openid=@qq_openid;
    SELECT userid, usergroups, priorities AS permission, nickname, gender, points, locked FROM [Users] WHERE qq_openid=@qq_openid;
END;

-- ============================================================
-- 详细页（Realty.Details 及其子类、Company.Details、Hunting.Details）
-- sp_{dir}_Detail：结果集 0 = 当前城市中编号为 @id 的信息（按列名读取，每列替换模板 [@列名]），
-- 结果集 1 = 图片 src（aid < 17 时读取）；@userid 为浏览者
-- ============================================================

-- 房产（Realty.Details）
CREATE PROCEDURE [sp_realty_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT r.[id], r.[userid], r.[trans], r.[bid], r.[cid], r.[title], b.[tit] AS [btit], c.[tit] AS [ctit],
           r.[districtid] AS [distid], d.[districtname], r.[price], r.[agent], r.[room], r.[hall], r.[toilet], r.[kitchen],
           r.[area], r.[address], r.[content], r.[name], r.[mobile], r.[tel], r.[qq], r.[hits], r.[pubdate]
    FROM [Realty] AS r
    LEFT JOIN [Categories_B] AS b ON b.[bid] = r.[bid]
    LEFT JOIN [Categories_C] AS c ON c.[cid] = r.[cid]
    LEFT JOIN [Area_District] AS d ON d.[districtid] = r.[districtid]
    WHERE r.[id] = @id AND r.[cityid] = @cityid;
    SELECT [src] FROM [Realty_Images] WHERE [id] = @id ORDER BY [igid];
END;

-- 跳骚市场（FleaMarket.Details）
CREATE PROCEDURE [sp_fleamarket_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT f.[id], f.[userid], f.[trans], f.[bid], f.[cid], f.[title], b.[tit] AS [btit], c.[tit] AS [ctit],
           f.[districtid] AS [distid], d.[districtname], f.[price], f.[agent], f.[newold],
           f.[content], f.[name], f.[mobile], f.[tel], f.[qq], f.[hits], f.[pubdate]
    FROM [FleaMarket] AS f
    LEFT JOIN [Categories_B] AS b ON b.[bid] = f.[bid]
    LEFT JOIN [Categories_C] AS c ON c.[cid] = f.[cid]
    LEFT JOIN [Area_District] AS d ON d.[districtid] = f.[districtid]
    WHERE f.[id] = @id AND f.[cityid] = @cityid;
    SELECT [src] FROM [FleaMarket_Images] WHERE [id] = @id ORDER BY [igid];
END;

-- 宠物（Pet.Details：新旧只在 bid 32-34 显示）
CREATE PROCEDURE [sp_pet_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT p.[id], p.[userid], p.[trans], p.[bid], p.[cid], p.[title], b.[tit] AS [btit], c.[tit] AS [ctit],
           p.[districtid] AS [distid], d.[districtname], p.[price], p.[agent], p.[newold],
           p.[content], p.[name], p.[mobile], p.[tel], p.[qq], p.[pubdate]
    FROM [Pet] AS p
    LEFT JOIN [Categories_B] AS b ON b.[bid] = p.[bid]
    LEFT JOIN [Categories_C] AS c ON c.[cid] = p.[cid]
    LEFT JOIN [Area_District] AS d ON d.[districtid] = p.[districtid]
    WHERE p.[id] = @id AND p.[cityid] = @cityid;
    SELECT [src] FROM [Pet_Images] WHERE [id] = @id ORDER BY [igid];
END;

-- 车辆（Vehicle.Details）
CREATE PROCEDURE [sp_vehicle_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT v.[id], v.[userid], v.[trans], v.[bid], v.[cid], v.[title], b.[tit] AS [btit], c.[tit] AS [ctit],
           v.[districtid] AS [distid], d.[districtname], v.[price], v.[agent], v.[milliliter], v.[kilometre],
           v.[gearbox], v.[regtime], v.[color], v.[content], v.[name], v.[mobile], v.[tel], v.[qq], v.[pubdate]
    FROM [Vehicle] AS v
    LEFT JOIN [Categories_B] AS b ON b.[bid] = v.[bid]
    LEFT JOIN [Categories_C] AS c ON c.[cid] = v.[cid]
    LEFT JOIN [Area_District] AS d ON d.[districtid] = v.[districtid]
    WHERE v.[id] = @id AND v.[cityid] = @cityid;
    SELECT [src] FROM [Vehicle_Images] WHERE [id] = @id ORDER BY [igid];
END;

-- 教育培训（Edu.Details：transTit = 交易类型名；第 16 列 title 用于描述）
CREATE PROCEDURE [sp_edu_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT e.[id], e.[userid], e.[cityid], e.[districtid] AS [distid], e.[trans], e.[bid], e.[cid],
           b.[tit] AS [btit], c.[tit] AS [ctit], d.[districtname], t.[tit] AS [transTit], e.[price], e.[agent],
           e.[name], e.[mobile], e.[tel], e.[title], e.[qq], e.[content], e.[pubdate]
    FROM [Edu] AS e
    LEFT JOIN [Categories_B] AS b ON b.[bid] = e.[bid]
    LEFT JOIN [Categories_C] AS c ON c.[cid] = e.[cid]
    LEFT JOIN [Area_District] AS d ON d.[districtid] = e.[districtid]
    LEFT JOIN [Trans] AS t ON t.[aid] = 4 AND t.[trans] = e.[trans]
    WHERE e.[id] = @id AND e.[cityid] = @cityid;
    SELECT [src] FROM [Edu_Images] WHERE [id] = @id ORDER BY [igid];
END;

-- 公司招聘（Recruit.Details；company = 公司名称，链接 /company/{userid}.htm）
CREATE PROCEDURE [sp_recruit_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT r.[id], r.[userid], u.[company], r.[bid], r.[cid], r.[title], b.[tit] AS [btit], c.[tit] AS [ctit],
           r.[districtid] AS [distid], d.[districtname], r.[salary], r.[workyears], r.[degree],
           r.[content], r.[name], r.[mobile], r.[tel], r.[qq], r.[pubdate]
    FROM [Recruit] AS r
    LEFT JOIN [Users_Company] AS u ON u.[userid] = r.[userid]
    LEFT JOIN [Categories_B] AS b ON b.[bid] = r.[bid]
    LEFT JOIN [Categories_C] AS c ON c.[cid] = r.[cid]
    LEFT JOIN [Area_District] AS d ON d.[districtid] = r.[districtid]
    WHERE r.[id] = @id AND r.[cityid] = @cityid;
    SELECT [src] FROM [Recruit_Images] WHERE [id] = @id ORDER BY [igid];
END;

-- 个人求职（Hunting.Details：@id = 求职者的 userid，每个会员一份简历）
CREATE PROCEDURE [sp_hunting_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT h.[userid], h.[bid], h.[cid], h.[title], b.[tit] AS [btit], c.[tit] AS [ctit],
           h.[districtid] AS [distid], d.[districtname], h.[name], h.[sex], h.[age], h.[degree], h.[workyears], h.[salary],
           h.[introduce], h.[eduexperience], h.[workexperience], h.[mobile], h.[tel], h.[email], h.[qq], h.[website], h.[pubdate]
    FROM [Hunting] AS h
    LEFT JOIN [Categories_B] AS b ON b.[bid] = h.[bid]
    LEFT JOIN [Categories_C] AS c ON c.[cid] = h.[cid]
    LEFT JOIN [Area_District] AS d ON d.[districtid] = h.[districtid]
    WHERE h.[userid] = @id AND h.[cityid] = @cityid;
    SELECT i.[src] FROM [Hunting_Images] AS i
    JOIN [Hunting] AS h ON h.[id] = i.[id]
    WHERE h.[userid] = @id AND h.[cityid] = @cityid ORDER BY i.[igid];
END;

-- 文章（Article.Details 按下标读：[0] atit, [1] btit, [2] ctit, [5] aid, [6] bid, [7] cid, [9] 标题, [16] 摘要）
CREATE PROCEDURE [sp_article_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT a.[tit] AS [atit], b.[tit] AS [btit], c.[tit] AS [ctit], t.[userid], t.[cityid], t.[aid], t.[bid], t.[cid],
           t.[id], t.[tit], t.[source], t.[author], t.[src], t.[content], t.[pri], t.[pubdate], t.[summary], t.[hits]
    FROM [Article] AS t
    LEFT JOIN [Categories_A] AS a ON a.[aid] = t.[aid]
    LEFT JOIN [Categories_B] AS b ON b.[bid] = t.[bid]
    LEFT JOIN [Categories_C] AS c ON c.[cid] = t.[cid]
    WHERE t.[id] = @id AND t.[cityid] = @cityid;
END;

-- 整合信息（Integrated.Details 按下标读：[0] atit, [1] btit, [2] ctit, [5] aid, [6] bid, [7] cid, [9] 标题, [10] 专题链接）
CREATE PROCEDURE [sp_integrated_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT a.[tit] AS [atit], b.[tit] AS [btit], c.[tit] AS [ctit], t.[userid], t.[cityid], t.[aid], t.[bid], t.[cid],
           t.[id], t.[tit], t.[url], t.[src], t.[summary], t.[content], t.[hits], t.[pubdate]
    FROM [Integrated] AS t
    LEFT JOIN [Categories_A] AS a ON a.[aid] = t.[aid]
    LEFT JOIN [Categories_B] AS b ON b.[bid] = t.[bid]
    LEFT JOIN [Categories_C] AS c ON c.[cid] = t.[cid]
    WHERE t.[id] = @id AND t.[cityid] = @cityid;
END;

-- 公司资料（Company.Details：@id = 公司会员 userid）：0 公司（[8] = 公司名称），1 图片，
-- 2 全部职位 [id, title, (byte) salary, pubdate, provincename, cityspell, cityname]
CREATE PROCEDURE [sp_company_Detail]
    @id int,
    @cityid int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT * FROM [Users_Company] WHERE [userid] = @id;
    SELECT i.[src] FROM [Users_Company_Images] AS i
    JOIN [Users_Company] AS u ON u.[id] = i.[id]
    WHERE u.[userid] = @id ORDER BY i.[igid];
    SELECT r.[id], r.[title], r.[salary], r.[pubdate], p.[provincename], c.[spell] AS [cityspell], c.[cityname]
    FROM [Recruit] AS r
    JOIN [Area_City] AS c ON c.[cityid] = r.[cityid]
    JOIN [Area_Province] AS p ON p.[provinceid] = c.[provinceid]
    WHERE r.[userid] = @id ORDER BY r.[pubdate] DESC;
END;

-- 公司邀请求职者面试（Hunting.Details act=hunting_interviewer）：记录一行，recruit_id = 0，返回新编号
CREATE PROCEDURE [sp_CompanyDeliverRequestToHunting_Interviewer]
    @cityid int,
    @interviewer_userid int,
    @interviewee_userid int,
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [Users_Company_Interviewee] ([cityid], [interviewer_userid], [recruit_id], [interviewee_userid])
    VALUES (@cityid, @interviewer_userid, 0, @interviewee_userid);
    SET @identity = SCOPE_IDENTITY();
END;
-- ============================================================
-- 分类信息列表页（Realty.Default 及其子类）
-- ============================================================

-- 文章、整合信息列表（aid > 16，GetPaging："userid,trans,bid,id,title,agent,price,pubdate"，trans 按 (byte) 读取，
-- 取大类的 trans）；之后为查询条件列：cityid, cid, aid
CREATE VIEW [v_article] AS
SELECT a.[userid], b.[trans], a.[bid], a.[id], a.[tit] AS [title], 0 AS [agent], NULL AS [price], a.[pubdate],
       a.[cityid], a.[cid], a.[aid]
FROM [Article] AS a
JOIN [Categories_B] AS b ON b.[bid] = a.[bid];

CREATE VIEW [v_integrated] AS
SELECT i.[userid], b.[trans], i.[bid], i.[id], i.[tit] AS [title], 0 AS [agent], NULL AS [price], i.[pubdate],
       i.[cityid], i.[cid], i.[aid]
FROM [Integrated] AS i
JOIN [Categories_B] AS b ON b.[bid] = i.[bid];

-- 列表页的查询栏数据（Realty.Default.StoredProcedure_Load）
-- aid <= 16：0 交易类型 [aid, trans, tit, spell]，1 本城区域 [distid, name]，2 大类 [bid, tit, trans]，3 该大类的小类 [cid, tit]
-- aid > 16：0 栏目标题（第一行第一列），1 大类，2 小类
CREATE PROCEDURE [sp_PagingList]
    @aid int,
    @bid int,
    @cityid int,
    @trans tinyint
AS
BEGIN
    SET NOCOUNT ON;
    IF @aid > 16
    BEGIN
        SELECT tit FROM [Categories_A] WHERE aid=@aid;
        SELECT bid, tit, trans FROM [Categories_B] WHERE aid=@aid ORDER BY pri DESC, bid;
        SELECT cid, tit FROM [Categories_C] WHERE aid=@aid AND bid=@bid ORDER BY pri DESC, cid;
    END
    ELSE
    BEGIN
        SELECT aid, trans, tit, spell FROM [Trans] WHERE aid=@aid ORDER BY trans;
        SELECT districtid, districtname FROM [Area_District] WHERE cityid=@cityid ORDER BY pri DESC, districtid;
        SELECT bid, tit, trans FROM [Categories_B] WHERE aid=@aid ORDER BY pri DESC, bid;
        SELECT cid, tit FROM [Categories_C] WHERE aid=@aid AND bid=@bid ORDER BY pri DESC, cid;
    END;
END;

-- 收藏：列表页传 userid, cityid, id, tit, url；engine 传 userid, aid, bid, cid, id, tit, url（id 恒为 0）
-- 该会员已收藏同一网址时 @identity = 0，否则为新收藏的编号
CREATE PROCEDURE [sp_User_Favorite]
    @userid int,
    @cityid int = NULL,
    @aid int = NULL,
    @bid int = NULL,
    @cid int = NULL,
    @id int = 0,
    @tit nvarchar(255),
    @url nvarchar(255),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF EXISTS (SELECT id FROM [User_Favorite] WHERE userid=@userid AND url=@url)
    BEGIN
        SET @identity = 0;
        RETURN 0;
    END;
    INSERT INTO [User_Favorite] ([userid], [cityid], [aid], [bid], [cid], [tit], [url]) VALUES (@userid, @cityid, @aid, @bid, @cid, @tit, @url);
    SET @identity = SCOPE_IDENTITY();
    RETURN 0;
END;
-- ============================================================
-- 内容与地区管理（_SA/MgmtArticle、MgmtIntegrated、MgmtCategories、MgmtProvinces、MgmtTrans）
-- 键参数 < 1 时新增，否则修改该行；@identity 为新增或修改的行的键（调用方以 < 1 为失败）
-- ============================================================

-- 一级分类（Categories_A）
CREATE PROCEDURE [sp_Categories_A]
    @aid int,
    @tit nvarchar(20),
    @dir varchar(20),
    @pri tinyint,
    @spell varchar(20),
    @state tinyint,
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF @aid > 0
    BEGIN
        UPDATE [Categories_A] SET tit=@tit, dir=@dir, pri=@pri, spell=@spell, state=@state WHERE aid=@aid;
        SET @identity = @aid;
        RETURN 0;
    END;
    INSERT INTO [Categories_A] ([tit], [dir], [pri], [spell], [state]) VALUES (@tit, @dir, @pri, @spell, @state);
    SET @identity = SCOPE_IDENTITY();
END;

-- 二级分类（RootList 不传 @spell：修改时保留原拼音）
CREATE PROCEDURE [sp_Categories_B]
    @aid int,
    @bid int,
    @tit nvarchar(50),
    @pri tinyint,
    @spell nvarchar(20) = NULL,
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF @bid > 0
    BEGIN
        UPDATE [Categories_B] SET aid=@aid, tit=@tit, pri=@pri, spell=ISNULL(@spell, spell) WHERE bid=@bid;
        SET @identity = @bid;
        RETURN 0;
    END;
    INSERT INTO [Categories_B] ([aid], [tit], [pri], [spell]) VALUES (@aid, @tit, @pri, @spell);
    SET @identity = SCOPE_IDENTITY();
END;

-- 三级分类
CREATE PROCEDURE [sp_Categories_C]
    @aid int,
    @bid int,
    @cid int,
    @tit nvarchar(50),
    @pri tinyint,
    @spell nvarchar(20),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF @cid > 0
    BEGIN
        UPDATE [Categories_C] SET aid=@aid, bid=@bid, tit=@tit, pri=@pri, spell=@spell WHERE cid=@cid;
        SET @identity = @cid;
        RETURN 0;
    END;
    INSERT INTO [Categories_C] ([aid], [bid], [tit], [pri], [spell]) VALUES (@aid, @bid, @tit, @pri, @spell);
    SET @identity = SCOPE_IDENTITY();
END;

-- 文章（MgmtArticle/DataPost）
CREATE PROCEDURE [sp_Article]
    @userid int,
    @cityid int,
    @aid int,
    @bid int,
    @cid int,
    @id int,
    @tit nvarchar(50),
    @source nvarchar(255),
    @author nvarchar(10),
    @src nvarchar(255),
    @summary nvarchar(100),
    @content ntext,
    @pri tinyint,
    @pubdate datetime,
    @alphabet nvarchar(1),
    @foreColor nvarchar(20),
    @backColor nvarchar(20),
    @fontBold bit,
    @cssText nvarchar(255),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        UPDATE [Article] SET userid=@userid, cityid=@cityid, aid=@aid, bid=@bid, cid=@cid, tit=@tit, source=@source, author=@author,
            src=@src, summary=@summary, content=@content, pri=@pri, pubdate=@pubdate, alphabet=@alphabet, foreColor=@foreColor,
            backColor=@backColor, fontBold=@fontBold, cssText=@cssText WHERE id=@id;
        SET @identity = @id;
        RETURN 0;
    END;
    INSERT INTO [Article] ([userid], [cityid], [aid], [bid], [cid], [tit], [source], [author], [src], [summary], [content], [pri],
        [pubdate], [alphabet], [foreColor], [backColor], [fontBold], [cssText])
        VALUES (@userid, @cityid, @aid, @bid, @cid, @tit, @source, @author, @src, @summary, @content, @pri,
        @pubdate, @alphabet, @foreColor, @backColor, @fontBold, @cssText);
    SET @identity = SCOPE_IDENTITY();
END;

-- 整合信息（MgmtIntegrated/DataPost）
CREATE PROCEDURE [sp_Integrated]
    @userid int,
    @cityid int,
    @aid int,
    @bid int,
    @cid int,
    @id int,
    @tit nvarchar(50),
    @url nvarchar(255),
    @src nvarchar(255),
    @pri tinyint,
    @pubdate datetime,
    @bakdate datetime,
    @alphabet varchar(1),
    @foreColor varchar(20),
    @backColor varchar(20),
    @fontBold bit,
    @cssText varchar(255),
    @summary varchar(100),
    @content ntext,
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        UPDATE [Integrated] SET userid=@userid, cityid=@cityid, aid=@aid, bid=@bid, cid=@cid, tit=@tit, url=@url, src=@src, pri=@pri,
            pubdate=@pubdate, bakdate=@bakdate, alphabet=@alphabet, foreColor=@foreColor, backColor=@backColor, fontBold=@fontBold,
            cssText=@cssText, summary=@summary, content=@content WHERE id=@id;
        SET @identity = @id;
        RETURN 0;
    END;
    INSERT INTO [Integrated] ([userid], [cityid], [aid], [bid], [cid], [tit], [url], [src], [pri], [pubdate], [bakdate], [alphabet],
        [foreColor], [backColor], [fontBold], [cssText], [summary], [content])
        VALUES (@userid, @cityid, @aid, @bid, @cid, @tit, @url, @src, @pri, @pubdate, @bakdate, @alphabet,
        @foreColor, @backColor, @fontBold, @cssText, @summary, @content);
    SET @identity = SCOPE_IDENTITY();
END;

-- 省份
CREATE PROCEDURE [sp_Area_Province]
    @provinceid int,
    @provincename nvarchar(10),
    @alphabet varchar(20),
    @pri tinyint,
    @state tinyint,
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF @provinceid > 0
    BEGIN
        UPDATE [Area_Province] SET provincename=@provincename, alphabet=@alphabet, pri=@pri, state=@state WHERE provinceid=@provinceid;
        SET @identity = @provinceid;
        RETURN 0;
    END;
    INSERT INTO [Area_Province] ([provincename], [alphabet], [pri], [state]) VALUES (@provincename, @alphabet, @pri, @state);
    SET @identity = SCOPE_IDENTITY();
END;

-- 城市
CREATE PROCEDURE [sp_Area_City]
    @provinceid int,
    @cityid int,
    @cityname nvarchar(20),
    @alphabet varchar(20),
    @spell varchar(20),
    @pri tinyint,
    @foreColor varchar(20),
    @state tinyint,
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF @cityid > 0
    BEGIN
        UPDATE [Area_City] SET provinceid=@provinceid, cityname=@cityname, alphabet=@alphabet, spell=@spell, pri=@pri,
            foreColor=@foreColor, state=@state WHERE cityid=@cityid;
        SET @identity = @cityid;
        RETURN 0;
    END;
    INSERT INTO [Area_City] ([provinceid], [cityname], [alphabet], [spell], [pri], [foreColor], [state])
        VALUES (@provinceid, @cityname, @alphabet, @spell, @pri, @foreColor, @state);
    SET @identity = SCOPE_IDENTITY();
END;

-- 区县
CREATE PROCEDURE [sp_Area_District]
    @cityid int,
    @districtid int,
    @districtname nvarchar(20),
    @alphabet varchar(20),
    @pri tinyint,
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF @districtid > 0
    BEGIN
        UPDATE [Area_District] SET cityid=@cityid, districtname=@districtname, alphabet=@alphabet, pri=@pri WHERE districtid=@districtid;
        SET @identity = @districtid;
        RETURN 0;
    END;
    INSERT INTO [Area_District] ([cityid], [districtname], [alphabet], [pri]) VALUES (@cityid, @districtname, @alphabet, @pri);
    SET @identity = SCOPE_IDENTITY();
END;

-- 交易类型（MgmtTrans 只修改）
CREATE PROCEDURE [sp_Trans]
    @aid int,
    @trans tinyint,
    @tit nvarchar(20),
    @spell varchar(30),
    @id int,
    @pri tinyint,
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE [Trans] SET aid=@aid, trans=@trans, tit=@tit, spell=@spell, pri=@pri WHERE id=@id;
    SET @identity = @id;
END;
-- ============================================================
-- 后台引擎（Module/Backroom/engine.cs）
-- ============================================================

-- 求职者应聘公司职位（engine act=users_company_interviewee）：记录一行，返回新编号
CREATE PROCEDURE [sp_Users_Company_Interviewee]
    @cityid int,
    @interviewer_userid int,
    @recruit_id int,
    @interviewee_userid int,
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [Users_Company_Interviewee] ([cityid], [interviewer_userid], [recruit_id], [interviewee_userid])
    VALUES (@cityid, @interviewer_userid, @recruit_id, @interviewee_userid);
    SET @identity = SCOPE_IDENTITY();
END;
-- ============================================================
-- 发布向导（/wizard/{table}/，NorlaVia.Wizard.*）
-- sp_Mgmt_{table}_EditLoad @id, @userid：id > 0 时 [信息, 图片(igid, src), 会员]，id = 0 时 [会员]
-- sp_{table}（参数见 /wizard/{table}/xml/sp_{table}.xml）：@identity = 新的或编辑的编号；
--   0 错误（标题为空、编辑别人的信息），-1 重复（最新 10 条中有相同标题），-2 该会员今日已发布 10 条
-- sp_{table}_Images：保存一张上传的图片
-- ============================================================

CREATE PROCEDURE [sp_Mgmt_realty_EditLoad]
    @id int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        SELECT * FROM [Realty] WHERE id=@id AND userid=@userid;
        SELECT igid, src, id, tit FROM [Realty_Images] WHERE id=@id;
    END;
    SELECT userid, name, mobile, tel, qq FROM [Users] WHERE userid=@userid;
END;

CREATE PROCEDURE [sp_realty]
    @id int,
    @userid int,
    @cityid int,
    @districtid int,
    @trans tinyint,
    @bid int,
    @cid int,
    @title nvarchar(50),
    @price varchar(20),
    @agent tinyint,
    @room tinyint,
    @hall tinyint,
    @toilet tinyint,
    @kitchen tinyint,
    @area int,
    @address nvarchar(100),
    @content ntext,
    @name nvarchar(20),
    @mobile varchar(20),
    @tel varchar(30),
    @qq varchar(20),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @today int = 0;
    SET @identity = 0;
    IF LEN(ISNULL(@title, '')) = 0 RETURN 0;
    IF @id > 0
    BEGIN
        UPDATE [Realty] SET cityid=@cityid, districtid=@districtid, trans=@trans, bid=@bid, cid=@cid, title=@title,
            price=@price, agent=@agent, room=@room, hall=@hall, toilet=@toilet, kitchen=@kitchen, area=@area,
            address=@address, content=@content, name=@name, mobile=@mobile, tel=@tel, qq=@qq
            WHERE id=@id AND userid=@userid;
        IF @@ROWCOUNT > 0 SET @identity = @id;
        RETURN 0;
    END;
    IF EXISTS (SELECT id FROM [Realty] WHERE title=@title AND id IN (SELECT TOP 10 id FROM [Realty] ORDER BY id DESC))
    BEGIN
        SET @identity = -1;
        RETURN 0;
    END;
    SELECT @today = COUNT(*) FROM [Realty] WHERE userid=@userid AND DATEDIFF(day, pubdate, GETDATE()) = 0;
    IF @today >= 10
    BEGIN
        SET @identity = -2;
        RETURN 0;
    END;
    INSERT INTO [Realty] ([userid], [cityid], [districtid], [trans], [bid], [cid], [title], [price], [agent], [room], [hall],
        [toilet], [kitchen], [area], [address], [content], [name], [mobile], [tel], [qq])
        VALUES (@userid, @cityid, @districtid, @trans, @bid, @cid, @title, @price, @agent, @room, @hall,
        @toilet, @kitchen, @area, @address, @content, @name, @mobile, @tel, @qq);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_realty_Images]
    @id int,
    @igid int = 0,
    @src varchar(255),
    @tit nvarchar(50) = '',
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [Realty_Images] ([src], [id], [tit]) VALUES (@src, @id, @tit);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_Mgmt_fleamarket_EditLoad]
    @id int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        SELECT * FROM [FleaMarket] WHERE id=@id AND userid=@userid;
        SELECT igid, src, id, tit FROM [FleaMarket_Images] WHERE id=@id;
    END;
    SELECT userid, name, mobile, tel, qq FROM [Users] WHERE userid=@userid;
END;

CREATE PROCEDURE [sp_fleamarket]
    @id int,
    @userid int,
    @cityid int,
    @districtid int,
    @trans tinyint,
    @bid int,
    @cid int,
    @title nvarchar(50),
    @price varchar(20),
    @agent tinyint,
    @newold tinyint,
    @content ntext,
    @name nvarchar(20),
    @mobile varchar(20),
    @tel varchar(30),
    @qq varchar(20),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @today int = 0;
    SET @identity = 0;
    IF LEN(ISNULL(@title, '')) = 0 RETURN 0;
    IF @id > 0
    BEGIN
        UPDATE [FleaMarket] SET cityid=@cityid, districtid=@districtid, trans=@trans, bid=@bid, cid=@cid, title=@title, price=@price, agent=@agent, newold=@newold, content=@content, name=@name, mobile=@mobile, tel=@tel, qq=@qq
            WHERE id=@id AND userid=@userid;
        IF @@ROWCOUNT > 0 SET @identity = @id;
        RETURN 0;
    END;
    IF EXISTS (SELECT id FROM [FleaMarket] WHERE title=@title AND id IN (SELECT TOP 10 id FROM [FleaMarket] ORDER BY id DESC))
    BEGIN
        SET @identity = -1;
        RETURN 0;
    END;
    SELECT @today = COUNT(*) FROM [FleaMarket] WHERE userid=@userid AND DATEDIFF(day, pubdate, GETDATE()) = 0;
    IF @today >= 10
    BEGIN
        SET @identity = -2;
        RETURN 0;
    END;
    INSERT INTO [FleaMarket] ([userid], [cityid], [districtid], [trans], [bid], [cid], [title], [price], [agent], [newold], [content], [name], [mobile], [tel], [qq])
        VALUES (@userid, @cityid, @districtid, @trans, @bid, @cid, @title, @price, @agent, @newold, @content, @name, @mobile, @tel, @qq);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_fleamarket_Images]
    @id int,
    @igid int = 0,
    @src varchar(255),
    @tit nvarchar(50) = '',
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [FleaMarket_Images] ([src], [id], [tit]) VALUES (@src, @id, @tit);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_Mgmt_edu_EditLoad]
    @id int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        SELECT * FROM [Edu] WHERE id=@id AND userid=@userid;
        SELECT igid, src, id, tit FROM [Edu_Images] WHERE id=@id;
    END;
    SELECT userid, name, mobile, tel, qq FROM [Users] WHERE userid=@userid;
END;

CREATE PROCEDURE [sp_edu]
    @id int,
    @userid int,
    @cityid int,
    @districtid int,
    @trans tinyint,
    @bid int,
    @cid int,
    @title nvarchar(50),
    @price varchar(20),
    @agent tinyint,
    @content ntext,
    @name nvarchar(20),
    @mobile varchar(20),
    @tel varchar(30),
    @qq varchar(20),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @today int = 0;
    SET @identity = 0;
    IF LEN(ISNULL(@title, '')) = 0 RETURN 0;
    IF @id > 0
    BEGIN
        UPDATE [Edu] SET cityid=@cityid, districtid=@districtid, trans=@trans, bid=@bid, cid=@cid, title=@title, price=@price, agent=@agent, content=@content, name=@name, mobile=@mobile, tel=@tel, qq=@qq
            WHERE id=@id AND userid=@userid;
        IF @@ROWCOUNT > 0 SET @identity = @id;
        RETURN 0;
    END;
    IF EXISTS (SELECT id FROM [Edu] WHERE title=@title AND id IN (SELECT TOP 10 id FROM [Edu] ORDER BY id DESC))
    BEGIN
        SET @identity = -1;
        RETURN 0;
    END;
    SELECT @today = COUNT(*) FROM [Edu] WHERE userid=@userid AND DATEDIFF(day, pubdate, GETDATE()) = 0;
    IF @today >= 10
    BEGIN
        SET @identity = -2;
        RETURN 0;
    END;
    INSERT INTO [Edu] ([userid], [cityid], [districtid], [trans], [bid], [cid], [title], [price], [agent], [content], [name], [mobile], [tel], [qq])
        VALUES (@userid, @cityid, @districtid, @trans, @bid, @cid, @title, @price, @agent, @content, @name, @mobile, @tel, @qq);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_edu_Images]
    @id int,
    @igid int = 0,
    @src varchar(255),
    @tit nvarchar(50) = '',
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [Edu_Images] ([src], [id], [tit]) VALUES (@src, @id, @tit);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_Mgmt_vehicle_EditLoad]
    @id int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        SELECT * FROM [Vehicle] WHERE id=@id AND userid=@userid;
        SELECT igid, src, id, tit FROM [Vehicle_Images] WHERE id=@id;
    END;
    SELECT userid, name, mobile, tel, qq FROM [Users] WHERE userid=@userid;
END;

CREATE PROCEDURE [sp_vehicle]
    @id int,
    @userid int,
    @cityid int,
    @districtid int,
    @trans tinyint,
    @bid int,
    @cid int,
    @title nvarchar(50),
    @price varchar(20),
    @agent tinyint,
    @milliliter varchar(20),
    @kilometre varchar(20),
    @gearbox nvarchar(10),
    @regtime varchar(10),
    @color nvarchar(10),
    @content ntext,
    @name nvarchar(20),
    @mobile varchar(20),
    @tel varchar(30),
    @qq varchar(20),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @today int = 0;
    SET @identity = 0;
    IF LEN(ISNULL(@title, '')) = 0 RETURN 0;
    IF @id > 0
    BEGIN
        UPDATE [Vehicle] SET cityid=@cityid, districtid=@districtid, trans=@trans, bid=@bid, cid=@cid, title=@title, price=@price, agent=@agent, milliliter=@milliliter, kilometre=@kilometre, gearbox=@gearbox, regtime=@regtime, color=@color, content=@content, name=@name, mobile=@mobile, tel=@tel, qq=@qq
            WHERE id=@id AND userid=@userid;
        IF @@ROWCOUNT > 0 SET @identity = @id;
        RETURN 0;
    END;
    IF EXISTS (SELECT id FROM [Vehicle] WHERE title=@title AND id IN (SELECT TOP 10 id FROM [Vehicle] ORDER BY id DESC))
    BEGIN
        SET @identity = -1;
        RETURN 0;
    END;
    SELECT @today = COUNT(*) FROM [Vehicle] WHERE userid=@userid AND DATEDIFF(day, pubdate, GETDATE()) = 0;
    IF @today >= 10
    BEGIN
        SET @identity = -2;
        RETURN 0;
    END;
    INSERT INTO [Vehicle] ([userid], [cityid], [districtid], [trans], [bid], [cid], [title], [price], [agent], [milliliter], [kilometre], [gearbox], [regtime], [color], [content], [name], [mobile], [tel], [qq])
        VALUES (@userid, @cityid, @districtid, @trans, @bid, @cid, @title, @price, @agent, @milliliter, @kilometre, @gearbox, @regtime, @color, @content, @name, @mobile, @tel, @qq);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_vehicle_Images]
    @id int,
    @igid int = 0,
    @src varchar(255),
    @tit nvarchar(50) = '',
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [Vehicle_Images] ([src], [id], [tit]) VALUES (@src, @id, @tit);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_Mgmt_pet_EditLoad]
    @id int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        SELECT * FROM [Pet] WHERE id=@id AND userid=@userid;
        SELECT igid, src, id, tit FROM [Pet_Images] WHERE id=@id;
    END;
    SELECT userid, name, mobile, tel, qq FROM [Users] WHERE userid=@userid;
END;

CREATE PROCEDURE [sp_pet]
    @id int,
    @userid int,
    @cityid int,
    @districtid int,
    @trans tinyint,
    @bid int,
    @cid int,
    @title nvarchar(50),
    @price varchar(20),
    @agent tinyint,
    @newold tinyint,
    @content ntext,
    @name nvarchar(20),
    @mobile varchar(20),
    @tel varchar(30),
    @qq varchar(20),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @today int = 0;
    SET @identity = 0;
    IF LEN(ISNULL(@title, '')) = 0 RETURN 0;
    IF @id > 0
    BEGIN
        UPDATE [Pet] SET cityid=@cityid, districtid=@districtid, trans=@trans, bid=@bid, cid=@cid, title=@title, price=@price, agent=@agent, newold=@newold, content=@content, name=@name, mobile=@mobile, tel=@tel, qq=@qq
            WHERE id=@id AND userid=@userid;
        IF @@ROWCOUNT > 0 SET @identity = @id;
        RETURN 0;
    END;
    IF EXISTS (SELECT id FROM [Pet] WHERE title=@title AND id IN (SELECT TOP 10 id FROM [Pet] ORDER BY id DESC))
    BEGIN
        SET @identity = -1;
        RETURN 0;
    END;
    SELECT @today = COUNT(*) FROM [Pet] WHERE userid=@userid AND DATEDIFF(day, pubdate, GETDATE()) = 0;
    IF @today >= 10
    BEGIN
        SET @identity = -2;
        RETURN 0;
    END;
    INSERT INTO [Pet] ([userid], [cityid], [districtid], [trans], [bid], [cid], [title], [price], [agent], [newold], [content], [name], [mobile], [tel], [qq])
        VALUES (@userid, @cityid, @districtid, @trans, @bid, @cid, @title, @price, @agent, @newold, @content, @name, @mobile, @tel, @qq);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_pet_Images]
    @id int,
    @igid int = 0,
    @src varchar(255),
    @tit nvarchar(50) = '',
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [Pet_Images] ([src], [id], [tit]) VALUES (@src, @id, @tit);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_Mgmt_hunting_EditLoad]
    @id int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        SELECT * FROM [Hunting] WHERE userid=@id AND userid=@userid;
        SELECT igid, src, id, tit FROM [Hunting_Images] WHERE id=@id;
    END;
    SELECT userid, name, mobile, tel, qq FROM [Users] WHERE userid=@userid;
END;

-- 简历：每个会员一份，编号即会员编号（/hunting/{userid}.htm，图片表 id = userid）
CREATE PROCEDURE [sp_hunting]
    @id int,
    @userid int,
    @cityid int,
    @districtid int,
    @bid int,
    @cid int,
    @title nvarchar(50),
    @name nvarchar(20),
    @sex nvarchar(2),
    @age tinyint,
    @degree tinyint,
    @workyears tinyint,
    @salary tinyint,
    @introduce ntext,
    @eduexperience ntext,
    @workexperience ntext,
    @content ntext,
    @mobile varchar(20),
    @tel varchar(30),
    @email varchar(50),
    @qq varchar(20),
    @website varchar(100),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @identity = 0;
    IF LEN(ISNULL(@title, '')) = 0 RETURN 0;
    IF EXISTS (SELECT id FROM [Hunting] WHERE userid=@userid)
    BEGIN
        UPDATE [Hunting] SET cityid=@cityid, districtid=@districtid, bid=@bid, cid=@cid, title=@title, name=@name, sex=@sex, age=@age, degree=@degree, workyears=@workyears, salary=@salary, introduce=@introduce, eduexperience=@eduexperience, workexperience=@workexperience, content=@content, mobile=@mobile, tel=@tel, email=@email, qq=@qq, website=@website
            WHERE userid=@userid;
    END
    ELSE
    BEGIN
        -- 编号会再用：删掉的旧简历留下的图片行不归新简历
        DELETE FROM [Hunting_Images] WHERE id=@userid;
        INSERT INTO [Hunting] ([id], [userid], [cityid], [districtid], [bid], [cid], [title], [name], [sex], [age], [degree], [workyears], [salary], [introduce], [eduexperience], [workexperience], [content], [mobile], [tel], [email], [qq], [website])
            VALUES (@userid, @userid, @cityid, @districtid, @bid, @cid, @title, @name, @sex, @age, @degree, @workyears, @salary, @introduce, @eduexperience, @workexperience, @content, @mobile, @tel, @email, @qq, @website);
    END;
    SET @identity = @userid;
END;

CREATE PROCEDURE [sp_hunting_Images]
    @id int,
    @igid int = 0,
    @src varchar(255),
    @tit nvarchar(50) = '',
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [Hunting_Images] ([src], [id], [tit]) VALUES (@src, @id, @tit);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_Mgmt_Recruit_EditLoad]
    @id int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        SELECT * FROM [Recruit] WHERE id=@id AND userid=@userid;
        SELECT igid, src, id, tit FROM [Recruit_Images] WHERE id=@id;
    END;
    SELECT userid, name, mobile, tel, qq FROM [Users] WHERE userid=@userid;
    SELECT company, mobile, name, tel, qq FROM [Users_Company] WHERE userid=@userid;
END;

CREATE PROCEDURE [sp_recruit]
    @id int,
    @userid int,
    @cityid int,
    @districtid int,
    @bid int,
    @cid int,
    @title nvarchar(50),
    @salary tinyint,
    @workyears tinyint,
    @degree tinyint,
    @content ntext,
    @name nvarchar(20),
    @mobile varchar(20),
    @tel varchar(30),
    @qq varchar(20),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @today int = 0;
    SET @identity = 0;
    IF LEN(ISNULL(@title, '')) = 0 RETURN 0;
    IF @id > 0
    BEGIN
        UPDATE [Recruit] SET cityid=@cityid, districtid=@districtid, bid=@bid, cid=@cid, title=@title, salary=@salary, workyears=@workyears, degree=@degree, content=@content, name=@name, mobile=@mobile, tel=@tel, qq=@qq
            WHERE id=@id AND userid=@userid;
        IF @@ROWCOUNT > 0 SET @identity = @id;
        RETURN 0;
    END;
    IF EXISTS (SELECT id FROM [Recruit] WHERE title=@title AND id IN (SELECT TOP 10 id FROM [Recruit] ORDER BY id DESC))
    BEGIN
        SET @identity = -1;
        RETURN 0;
    END;
    SELECT @today = COUNT(*) FROM [Recruit] WHERE userid=@userid AND DATEDIFF(day, pubdate, GETDATE()) = 0;
    IF @today >= 10
    BEGIN
        SET @identity = -2;
        RETURN 0;
    END;
    INSERT INTO [Recruit] ([userid], [cityid], [districtid], [bid], [cid], [title], [salary], [workyears], [degree], [content], [name], [mobile], [tel], [qq])
        VALUES (@userid, @cityid, @districtid, @bid, @cid, @title, @salary, @workyears, @degree, @content, @name, @mobile, @tel, @qq);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_recruit_Images]
    @id int,
    @igid int = 0,
    @src varchar(255),
    @tit nvarchar(50) = '',
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [Recruit_Images] ([src], [id], [tit]) VALUES (@src, @id, @tit);
    SET @identity = SCOPE_IDENTITY();
END;

CREATE PROCEDURE [sp_Mgmt_users_company_EditLoad]
    @id int,
    @userid int
AS
BEGIN
    SET NOCOUNT ON;
    IF @id > 0
    BEGIN
        SELECT * FROM [Users_Company] WHERE id=@id AND userid=@userid;
        SELECT igid, src, id, tit FROM [Users_Company_Images] WHERE id=@id;
    END;
    SELECT userid, name, mobile, tel, qq FROM [Users] WHERE userid=@userid;
END;

-- 公司资料：每个会员一份（公司名称、手机必填，招聘向导缺少它们时转到这里）
CREATE PROCEDURE [sp_users_company]
    @id int,
    @userid int,
    @cityid int,
    @districtid int,
    @type tinyint,
    @scale tinyint,
    @address nvarchar(100),
    @website varchar(100),
    @company nvarchar(50),
    @introduce ntext,
    @name nvarchar(20),
    @mobile varchar(20),
    @tel varchar(30),
    @fax varchar(30),
    @email varchar(50),
    @qq varchar(20),
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @identity = 0;
    IF LEN(ISNULL(@company, '')) = 0 OR LEN(ISNULL(@mobile, '')) = 0 RETURN 0;
    IF EXISTS (SELECT id FROM [Users_Company] WHERE userid=@userid)
    BEGIN
        UPDATE [Users_Company] SET cityid=@cityid, districtid=@districtid, type=@type, scale=@scale, address=@address, website=@website, company=@company, introduce=@introduce, name=@name, mobile=@mobile, tel=@tel, fax=@fax, email=@email, qq=@qq
            WHERE userid=@userid;
        SELECT @identity = id FROM [Users_Company] WHERE userid=@userid;
        RETURN 0;
    END;
    DELETE FROM [Users_Company_Images] WHERE id=@userid;
    INSERT INTO [Users_Company] ([id], [userid], [cityid], [districtid], [type], [scale], [address], [website], [company], [introduce], [name], [mobile], [tel], [fax], [email], [qq])
        VALUES (@userid, @userid, @cityid, @districtid, @type, @scale, @address, @website, @company, @introduce, @name, @mobile, @tel, @fax, @email, @qq);
    SET @identity = @userid;
END;

CREATE PROCEDURE [sp_users_company_Images]
    @id int,
    @igid int = 0,
    @src varchar(255),
    @tit nvarchar(50) = '',
    @identity int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [Users_Company_Images] ([src], [id], [tit]) VALUES (@src, @id, @tit);
    SET @identity = SCOPE_IDENTITY();
END;

-- ============================================================
-- 会员中心（/_su/，NorlaVia._SU.*）
-- sp_UpdatePassword：原密码对时改为新密码，@rowcount = 改动的行数（0 = 原密码不对）
-- sp_UpdateUserInfo（参数见 /_su/Users/xml/sp_UpdateUserInfo.xml）：@rowcount < 1 为失败
-- ============================================================

CREATE PROCEDURE [sp_UpdatePassword]
    @userid int,
    @old_password varchar(50),
    @new_password varchar(50),
    @original nvarchar(50),
    @rowcount int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE [Users] SET password=@new_password, original=@original WHERE userid=@userid AND password=@old_password;
    SET @rowcount = @@ROWCOUNT;
END;

CREATE PROCEDURE [sp_UpdateUserInfo]
    @userid int,
    @nickname nvarchar(50),
    @gender varchar(1),
    @name nvarchar(20),
    @mobile varchar(20),
    @tel varchar(30),
    @qq varchar(20),
    @rowcount int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE [Users] SET nickname=@nickname, gender=@gender, name=@name, mobile=@mobile, tel=@tel, qq=@qq WHERE userid=@userid;
    SET @rowcount = @@ROWCOUNT;
END;
