-- SQL Server schema of every table the site reads or writes, with the seed rows that its pages and helpers need.

-- 论坛
CREATE TABLE BBS_Announce (
	A_Id int identity(1,1) primary key,
	A_Title nvarchar(100) NOT NULL,
	A_Content ntext NULL,
	A_Poster nvarchar(50) NULL,
	A_PostDT datetime NULL
)
CREATE TABLE BBS_Board (
	B_Id int identity(1,1) primary key,
	B_Text nvarchar(50) NOT NULL,
	B_Pid int NOT NULL DEFAULT 0,
	B_IsHidden int NOT NULL DEFAULT 0,
	B_Orders int NOT NULL DEFAULT 0,
	B_Master nvarchar(200) NULL
)
CREATE TABLE BBS_Topic (
	T_Id int identity(1,1) primary key,
	T_Bid int NOT NULL,
	T_Title nvarchar(200) NOT NULL,
	T_Content ntext NULL,
	T_UserName nvarchar(50) NULL,
	T_PostDT datetime NULL,
	T_IsDelete int NOT NULL DEFAULT 0
)
CREATE TABLE BBS_Reply (
	R_Id int identity(1,1) primary key,
	R_Tid int NULL,
	R_Content ntext NULL,
	R_UserName nvarchar(50) NULL,
	R_PostDT datetime NULL
)
CREATE TABLE BBS_Upfile (
	F_Id int identity(1,1) primary key,
	F_UserName nvarchar(50) NULL,
	F_Name nvarchar(100) NULL,
	F_Path nvarchar(200) NULL,
	F_Type int NULL,
	F_Size int NULL,
	F_DT datetime NULL
)

-- 会员
CREATE TABLE MemberVIP (
	id int identity(1,1) primary key,
	vipusername nvarchar(50) NOT NULL,
	vipuserpwd nvarchar(50) NULL,
	isok nvarchar(1) NULL,
	Integral int NOT NULL DEFAULT 0,
	vipright int NOT NULL DEFAULT 0,
	vipstatus nvarchar(20) NULL,
	addtime datetime NULL DEFAULT Getdate(),
	logintimes int NOT NULL DEFAULT 0,
	enddate datetime NULL DEFAULT Getdate(),
	loginIP nvarchar(50) NULL,
	vipname nvarchar(50) NULL,
	vipsex nvarchar(1) NULL,
	vipaddress nvarchar(200) NULL,
	post nvarchar(10) NULL,
	vipemail nvarchar(100) NULL,
	vipface nvarchar(100) NULL,
	vipBirthday datetime NULL DEFAULT Getdate(),
	vipqq nvarchar(20) NULL,
	vipsigned nvarchar(500) NULL,
	Telephone nvarchar(30) NULL,
	MobilePhone nvarchar(30) NULL,
	vipblogurl nvarchar(200) NULL,
	PWDQuestions nvarchar(100) NULL,
	PWDAnswer nvarchar(100) NULL
)
CREATE TABLE User_Grade (
	G_Id int identity(1,1) primary key,
	G_Name nvarchar(50) NOT NULL,
	G_Integral int NOT NULL
)
CREATE TABLE UserAdmin (
	id int identity(1,1) primary key,
	UserName nvarchar(50) NOT NULL,
	UserPwd nvarchar(50) NULL,
	isopen nvarchar(10) NULL
)

-- 商城
CREATE TABLE cart (
	id int identity(1,1) primary key,
	userid int NOT NULL,
	pid int NOT NULL,
	Attribute nvarchar(200) NULL
)
CREATE TABLE taksinfo (
	id int identity(1,1) primary key,
	callnum int NOT NULL DEFAULT 0
)

-- 访问统计
CREATE TABLE Stat_Details (
	S_Id int identity(1,1) primary key,
	S_SerialNumber nvarchar(50) NULL,
	S_IP nvarchar(50) NULL,
	S_Area nvarchar(100) NULL,
	S_SourceUrl nvarchar(1000) NULL,
	S_VisitUrl nvarchar(1000) NULL,
	S_OS nvarchar(50) NULL,
	S_Browser nvarchar(50) NULL,
	S_Language nvarchar(50) NULL,
	S_Resolution nvarchar(50) NULL,
	S_VisitDate datetime NULL
)
CREATE TABLE Stat_Analysis (
	S_Id int identity(1,1) primary key,
	S_PV int NOT NULL DEFAULT 0,
	S_UV int NOT NULL DEFAULT 0,
	S_IP int NOT NULL DEFAULT 0,
	S_Date datetime NULL
)
CREATE TABLE Stat_Search_Engine (
	S_Id int identity(1,1) primary key,
	S_Name nvarchar(50) NOT NULL,
	S_Url nvarchar(100) NOT NULL
)
CREATE TABLE Sys_Log (
	L_Id int identity(1,1) primary key,
	L_Operator nvarchar(50) NULL,
	L_Object nvarchar(100) NULL,
	L_Content nvarchar(1000) NULL,
	L_Date datetime NULL,
	L_Ip nvarchar(50) NULL
)
CREATE TABLE ip (
	id int identity(1,1) primary key,
	ips nvarchar(20) NOT NULL,
	ipe nvarchar(20) NOT NULL,
	address nvarchar(100) NULL
)
CREATE TABLE MtjIP (
	id int identity(1,1) primary key,
	adddate datetime NOT NULL,
	iptj int NOT NULL DEFAULT 0
)
CREATE TABLE YtjIP (
	id int identity(1,1) primary key,
	adddate nvarchar(50) NOT NULL,
	ytj int NOT NULL DEFAULT 0
)
CREATE TABLE ZIP (
	id int identity(1,1) primary key,
	adddate nvarchar(50) NOT NULL,
	ipint int NOT NULL DEFAULT 0
)
CREATE TABLE HtjIP (
	id int identity(1,1) primary key,
	adddate2 nvarchar(50) NOT NULL,
	adddate nvarchar(50) NOT NULL,
	iptj int NOT NULL DEFAULT 0
)

INSERT INTO User_Grade (G_Name, G_Integral) VALUES (N'新手上路', 0)
INSERT INTO User_Grade (G_Name, G_Integral) VALUES (N'初级会员', 100)
INSERT INTO User_Grade (G_Name, G_Integral) VALUES (N'中级会员', 500)
INSERT INTO User_Grade (G_Name, G_Integral) VALUES (N'高级会员', 2000)

INSERT INTO Stat_Search_Engine (S_Name, S_Url) VALUES (N'百度', N'baidu.com')
INSERT INTO Stat_Search_Engine (S_Name, S_Url) VALUES (N'Google', N'google.com')
INSERT INTO Stat_Search_Engine (S_Name, S_Url) VALUES (N'雅虎', N'yahoo.com')
INSERT INTO Stat_Search_Engine (S_Name, S_Url) VALUES (N'搜狗', N'sogou.com')
INSERT INTO Stat_Search_Engine (S_Name, S_Url) VALUES (N'有道', N'youdao.com')
INSERT INTO Stat_Search_Engine (S_Name, S_Url) VALUES (N'必应', N'bing.com')
