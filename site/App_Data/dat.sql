-- dat.mdb：城市分类信息门户的 Access 数据库（WebUti.AccDatabase 的默认库 /App_Data/dat.mdb）
-- 后台菜单、便民服务（电话簿）的分类与条目、合作伙伴链接。
-- 站点在 Linux/Mono 上用 SQLite 文件代替 Jet：dat.mdb 不存在时，OleDb 替身（stubs/OleDb）在第一次打开时由本文件建成。
-- 每条语句以分号结束。类型与 Jet 的对应（替身按声明类型给值）：
--   INTEGER PRIMARY KEY AUTOINCREMENT = 自动编号，INTEGER = 长整型 (int)，BYTE = 字节 (byte)，BIT = 是/否 (bool)，
--   DATETIME = 日期/时间（存 yyyy-MM-dd HH:mm:ss），VARCHAR(n) = 文本，LONGTEXT = 备注。
-- 列的顺序：凡代码按下标读取（SELECT * 后 Rows[i][k]）之处，列序与代码一致。

-- ============================================================
-- 后台菜单：SA = 管理后台，SU = 用户中心（SAClsMgmtMenuBaseClass，表名前缀取自网址 /_sa/mgmt/menu/SAClsMgmtMenu.aspx）
-- 读取：aid,tit,pri ORDER BY pri DESC,aid；aid,bid,tit,url,pri ORDER BY pri DESC,bid
-- ============================================================

CREATE TABLE [SAClsMgmtMenus] (
    [aid] INTEGER PRIMARY KEY AUTOINCREMENT,
    [tit] VARCHAR(20) NOT NULL,
    [pri] BYTE NOT NULL
);

CREATE TABLE [SASubMgmtMenus] (
    [aid] INTEGER NOT NULL,
    [bid] INTEGER PRIMARY KEY AUTOINCREMENT,
    [tit] VARCHAR(20) NOT NULL,
    [url] VARCHAR(200) NOT NULL,
    [pri] BYTE NOT NULL
);

CREATE TABLE [SUClsMgmtMenus] (
    [aid] INTEGER PRIMARY KEY AUTOINCREMENT,
    [tit] VARCHAR(20) NOT NULL,
    [pri] BYTE NOT NULL
);

CREATE TABLE [SUSubMgmtMenus] (
    [aid] INTEGER NOT NULL,
    [bid] INTEGER PRIMARY KEY AUTOINCREMENT,
    [tit] VARCHAR(20) NOT NULL,
    [url] VARCHAR(200) NOT NULL,
    [pri] BYTE NOT NULL
);

INSERT INTO [SAClsMgmtMenus] ([aid], [tit], [pri]) VALUES (1, '系统设置', 9);
INSERT INTO [SAClsMgmtMenus] ([aid], [tit], [pri]) VALUES (2, '地区与分类', 8);
INSERT INTO [SAClsMgmtMenus] ([aid], [tit], [pri]) VALUES (3, '信息管理', 7);
INSERT INTO [SAClsMgmtMenus] ([aid], [tit], [pri]) VALUES (4, '便民服务', 6);
INSERT INTO [SAClsMgmtMenus] ([aid], [tit], [pri]) VALUES (5, '用户管理', 5);

INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (1, 1, '管理后台菜单', '/_sa/mgmt/menu/SAClsMgmtMenu.aspx', 9);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (1, 2, '用户中心菜单', '/_sa/mgmt/menu/SUClsMgmtMenu.aspx', 8);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (1, 3, '基本信息', '/_sa/MgmtBasicinfo/Default.aspx', 7);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (1, 4, '日志分析', '/_sa/MgmtLogFiles/Default.aspx', 6);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (1, 5, '生成存储过程', '/_sa/CreateStoreProcedure/Default.aspx', 5);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (2, 6, '省份与城市', '/_sa/MgmtProvinces/Default.aspx', 9);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (2, 7, '城市选择页', '/_sa/MgmtCitySelects/Default.aspx', 8);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (2, 8, '信息分类', '/_sa/MgmtCategories/Categories_A.aspx', 7);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (2, 9, '交易类型', '/_sa/MgmtTrans/Default.aspx', 6);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (3, 10, '文章', '/_sa/MgmtArticle/RootList.aspx?aid=17', 9);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (3, 11, '生活资讯', '/_sa/MgmtIntegrated/RootList.aspx?aid=18', 8);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (4, 12, '服务分类', '/_sa/MgmtAccessData/A.aspx', 9);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (4, 13, '合作伙伴', '/_sa/MgmtPartners/default.aspx', 8);
INSERT INTO [SASubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (5, 14, '用户', '/_sa/MgmtUsers/default.aspx', 9);

INSERT INTO [SUClsMgmtMenus] ([aid], [tit], [pri]) VALUES (1, '我的信息', 9);
INSERT INTO [SUClsMgmtMenus] ([aid], [tit], [pri]) VALUES (2, '我的账户', 8);

INSERT INTO [SUSubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (1, 1, '房产', '/_su/?a=1', 9);
INSERT INTO [SUSubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (1, 2, '招聘求职', '/_su/?a=2', 8);
INSERT INTO [SUSubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (1, 3, '跳骚市场', '/_su/?a=3', 7);
INSERT INTO [SUSubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (2, 4, '修改资料', '/_su/Users/UpdateUserInfo.aspx', 9);
INSERT INTO [SUSubMgmtMenus] ([aid], [bid], [tit], [url], [pri]) VALUES (2, 5, '修改密码', '/_su/Users/UpdatePassword.aspx', 8);

-- ============================================================
-- 便民服务（电话簿）：三级分类 A > B > C 与条目 Services（MgmtAccessData A/B/C/Post，Module/Services）
-- 读取：A/B/C 的 (int) id、(byte) pri、(byte) state；services.abc.js 由 A/B/C 生成
-- ============================================================

CREATE TABLE [A] (
    [aid] INTEGER PRIMARY KEY AUTOINCREMENT,
    [tit] VARCHAR(20) NOT NULL,
    [pri] BYTE NOT NULL,
    [state] BYTE NOT NULL
);

CREATE TABLE [B] (
    [bid] INTEGER PRIMARY KEY AUTOINCREMENT,
    [aid] INTEGER NOT NULL,
    [tit] VARCHAR(20) NOT NULL,
    [pri] BYTE NOT NULL,
    [state] BYTE NOT NULL
);

CREATE TABLE [C] (
    [cid] INTEGER PRIMARY KEY AUTOINCREMENT,
    [aid] INTEGER NOT NULL,
    [bid] INTEGER NOT NULL,
    [tit] VARCHAR(20) NOT NULL,
    [pri] BYTE NOT NULL,
    [state] BYTE NOT NULL
);

-- Services/Details 读 "SELECT [A].tit,[B].tit,[C].tit,[S].*"：[S].* 的第 1-3 列 aid、bid、cid 为 (int)，
-- 第 5 列 tit（条目名称），第 13 列 summary（写进页面描述）
CREATE TABLE [Services] (
    [id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [aid] INTEGER NOT NULL,
    [bid] INTEGER NOT NULL,
    [cid] INTEGER NOT NULL,
    [cityid] INTEGER NOT NULL,
    [tit] VARCHAR(50) NOT NULL,
    [url] VARCHAR(255),
    [src] LONGTEXT,
    [pri] BYTE NOT NULL,
    [state] BYTE NOT NULL,
    [hits] INTEGER NOT NULL DEFAULT 0,
    [pubdate] DATETIME NOT NULL DEFAULT (datetime('now','localtime')),
    [alphabet] VARCHAR(1),
    [summary] VARCHAR(255),
    [foreColor] VARCHAR(20),
    [backColor] VARCHAR(20),
    [fontBold] BIT NOT NULL,
    [cssText] VARCHAR(255),
    [content] LONGTEXT
);

INSERT INTO [A] ([aid], [tit], [pri], [state]) VALUES (1, '生活服务', 9, 1);
INSERT INTO [A] ([aid], [tit], [pri], [state]) VALUES (2, '交通出行', 8, 1);
INSERT INTO [A] ([aid], [tit], [pri], [state]) VALUES (3, '医疗卫生', 7, 1);

INSERT INTO [B] ([bid], [aid], [tit], [pri], [state]) VALUES (1, 1, '家政服务', 9, 1);
INSERT INTO [B] ([bid], [aid], [tit], [pri], [state]) VALUES (2, 1, '搬家公司', 8, 1);
INSERT INTO [B] ([bid], [aid], [tit], [pri], [state]) VALUES (3, 2, '出租车', 9, 1);
INSERT INTO [B] ([bid], [aid], [tit], [pri], [state]) VALUES (4, 2, '长途客运', 8, 1);
INSERT INTO [B] ([bid], [aid], [tit], [pri], [state]) VALUES (5, 3, '医院', 9, 1);

INSERT INTO [C] ([cid], [aid], [bid], [tit], [pri], [state]) VALUES (1, 1, 1, '保洁', 9, 1);
INSERT INTO [C] ([cid], [aid], [bid], [tit], [pri], [state]) VALUES (2, 1, 1, '保姆月嫂', 8, 1);

INSERT INTO [Services] ([id], [aid], [bid], [cid], [cityid], [tit], [url], [src], [pri], [state], [hits], [pubdate], [alphabet], [summary], [foreColor], [backColor], [fontBold], [cssText], [content])
    VALUES (1, 1, 1, 1, 26, '洁家保洁服务部', '', '', 5, 1, 0, '2026-01-05 09:00:00', 'J', '电话：0371-60000001', '', '', 0, '', '<p>开荒保洁、日常保洁、玻璃清洗。</p>');
INSERT INTO [Services] ([id], [aid], [bid], [cid], [cityid], [tit], [url], [src], [pri], [state], [hits], [pubdate], [alphabet], [summary], [foreColor], [backColor], [fontBold], [cssText], [content])
    VALUES (2, 1, 1, 2, 26, '安心家政保姆中心', '', '', 4, 1, 0, '2026-01-06 09:00:00', 'A', '电话：0371-60000002', '', '', 0, '', '<p>保姆、月嫂、钟点工。</p>');
INSERT INTO [Services] ([id], [aid], [bid], [cid], [cityid], [tit], [url], [src], [pri], [state], [hits], [pubdate], [alphabet], [summary], [foreColor], [backColor], [fontBold], [cssText], [content])
    VALUES (3, 1, 2, 0, 26, '蚂蚁搬家', '', '', 5, 1, 0, '2026-01-07 09:00:00', 'M', '电话：0371-60000003', '#FF0000', '', 1, '', '<p>居民搬家、公司搬迁。</p>');
INSERT INTO [Services] ([id], [aid], [bid], [cid], [cityid], [tit], [url], [src], [pri], [state], [hits], [pubdate], [alphabet], [summary], [foreColor], [backColor], [fontBold], [cssText], [content])
    VALUES (4, 2, 3, 0, 26, '出租车调度中心', '', '', 5, 1, 0, '2026-01-08 09:00:00', 'C', '电话：0371-60000004', '', '', 0, '', '<p>电话叫车，二十四小时。</p>');
INSERT INTO [Services] ([id], [aid], [bid], [cid], [cityid], [tit], [url], [src], [pri], [state], [hits], [pubdate], [alphabet], [summary], [foreColor], [backColor], [fontBold], [cssText], [content])
    VALUES (5, 2, 4, 0, 26, '长途汽车中心站问讯处', '', '', 5, 1, 0, '2026-01-09 09:00:00', 'C', '电话：0371-60000005', '', '', 0, '', '<p>班次与票价问询。</p>');
INSERT INTO [Services] ([id], [aid], [bid], [cid], [cityid], [tit], [url], [src], [pri], [state], [hits], [pubdate], [alphabet], [summary], [foreColor], [backColor], [fontBold], [cssText], [content])
    VALUES (6, 3, 5, 0, 26, '市中心医院急诊', '', '', 5, 1, 0, '2026-01-10 09:00:00', 'S', '电话：0371-60000006', '', '', 1, '', '<p>急诊二十四小时。</p>');

-- ============================================================
-- 合作伙伴（NorlaVia _SA/MgmtPartners）：分类与链接
-- DataList 的导航读 slideEffectScript：不为空时显示滚动效果图标
-- AccPaging 第 2 页起只按主键续页（忽略 pri 排序），所以链接的 pri 与 id 同序，后加的排在前面
-- ============================================================

CREATE TABLE [Partners_Category] (
    [aid] INTEGER PRIMARY KEY AUTOINCREMENT,
    [tit] VARCHAR(50) NOT NULL,
    [pri] BYTE NOT NULL,
    [imageShowMode] BIT NOT NULL,
    [displayNumber] BYTE NOT NULL,
    [isRunSlideEffect] BIT NOT NULL,
    [slideEffectScript] LONGTEXT
);

CREATE TABLE [Partners_DataList] (
    [id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [aid] INTEGER NOT NULL,
    [pri] BYTE NOT NULL,
    [tit] VARCHAR(50) NOT NULL,
    [src] VARCHAR(255),
    [url] VARCHAR(255),
    [hits] INTEGER NOT NULL DEFAULT 0,
    [pubdate] DATETIME NOT NULL DEFAULT (datetime('now','localtime'))
);

INSERT INTO [Partners_Category] ([aid], [tit], [pri], [imageShowMode], [displayNumber], [isRunSlideEffect], [slideEffectScript]) VALUES (1, '友情链接', 9, 0, 20, 0, '');
INSERT INTO [Partners_Category] ([aid], [tit], [pri], [imageShowMode], [displayNumber], [isRunSlideEffect], [slideEffectScript]) VALUES (2, '合作伙伴', 8, 1, 10, 0, '');

INSERT INTO [Partners_DataList] ([id], [aid], [pri], [tit], [src], [url], [hits], [pubdate]) VALUES (1, 1, 8, '郑州生活网', '', 'http://www.example.com/', 0, '2026-01-05 09:00:00');
INSERT INTO [Partners_DataList] ([id], [aid], [pri], [tit], [src], [url], [hits], [pubdate]) VALUES (2, 1, 9, '河南便民网', '', 'http://www.example.net/', 0, '2026-01-06 09:00:00');
INSERT INTO [Partners_DataList] ([id], [aid], [pri], [tit], [src], [url], [hits], [pubdate]) VALUES (3, 2, 9, '城市分类信息门户', '', 'http://www.portal.example/', 0, '2026-01-07 09:00:00');
