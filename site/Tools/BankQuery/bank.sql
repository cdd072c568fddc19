-- bank.mdb：银行网点查询（/Tools/BankQuery/Default.aspx，NorlaVia.Tools.BankQuery.AccPaging）
-- 站点在 Linux/Mono 上用 SQLite 文件代替 Jet：bank.mdb 不存在时，OleDb 替身（stubs/OleDb）在第一次打开时由本文件建成。
-- 每条语句以分号结束。INTEGER PRIMARY KEY AUTOINCREMENT = 自动编号，INTEGER = 长整型，VARCHAR(n) = 文本。
-- 列名照代码的拼写（bankiypeid、netkName）；页面按下标读 netkName,address,tel，每页 10 条，按 id 倒序。
-- bankiypeid：1 工商银行，2 建设银行，3 中国银行；cityid、districtid 与 PrilaRioSqlDb 的 Area_City、Area_District 一致
-- （26 郑州、27 洛阳属河南，1 北京属北京；没有区域的城市 districtid 为 0）。

CREATE TABLE [Banks] (
    [id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [cityid] INTEGER NOT NULL,
    [districtid] INTEGER NOT NULL,
    [bankiypeid] INTEGER NOT NULL,
    [netkName] VARCHAR(50) NOT NULL,
    [address] VARCHAR(255),
    [tel] VARCHAR(50)
);

INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (1, 26, 1, 1, '工商银行郑州中原路支行', '中原区中原路10号', '0371-67900001');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (2, 26, 2, 1, '工商银行郑州大学路支行', '二七区大学路17号', '0371-67900002');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (3, 26, 3, 1, '工商银行郑州紫荆山路支行', '管城回族区紫荆山路24号', '0371-67900003');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (4, 26, 4, 1, '工商银行郑州花园路支行', '金水区花园路31号', '0371-67900004');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (5, 26, 4, 1, '工商银行郑州经三路支行', '金水区经三路38号', '0371-67900005');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (6, 26, 4, 1, '工商银行郑州农业路支行', '金水区农业路45号', '0371-67900006');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (7, 26, 5, 1, '工商银行郑州济源路支行', '上街区济源路52号', '0371-67900007');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (8, 26, 6, 1, '工商银行郑州开元路支行', '惠济区开元路59号', '0371-67900008');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (9, 26, 7, 1, '工商银行郑州商务外环路支行', '郑东新区商务外环路66号', '0371-67900009');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (10, 26, 7, 1, '工商银行郑州金水东路支行', '郑东新区金水东路73号', '0371-67900010');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (11, 26, 8, 1, '工商银行郑州科学大道支行', '高新区科学大道80号', '0371-67900011');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (12, 26, 1, 1, '工商银行郑州桐柏路支行', '中原区桐柏路87号', '0371-67900012');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (13, 26, 4, 2, '建设银行郑州花园路支行', '金水区花园路88号', '0371-65550001');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (14, 26, 2, 3, '中国银行郑州大学路支行', '二七区大学路66号', '0371-66660001');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (15, 27, 0, 1, '工商银行洛阳中州路支行', '西工区中州中路200号', '0379-63330001');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (16, 27, 0, 2, '建设银行洛阳九都路支行', '涧西区九都路50号', '0379-64440001');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (17, 1, 0, 1, '工商银行北京西单支行', '西城区西单北大街100号', '');
INSERT INTO [Banks] ([id], [cityid], [districtid], [bankiypeid], [netkName], [address], [tel]) VALUES (18, 1, 0, 3, '中国银行北京王府井支行', '东城区王府井大街200号', '010-65120001');
