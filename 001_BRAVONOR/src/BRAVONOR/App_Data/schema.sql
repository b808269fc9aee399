-- Schema of the program (MariaDB, utf8mb4). Loaded by services.sh.

-- == issue 2: build ==
-- Messages of the SendMsgServer web service (SqlServerDAL.ChatList).
CREATE TABLE ChatList (
  Sender varchar(50) NOT NULL,
  Reciver varchar(50),
  Content text,
  State int NOT NULL DEFAULT 0
);

DELIMITER //
CREATE PROCEDURE sp_ChatList_Add(IN in_Sender varchar(50), IN in_Reciver varchar(50), IN in_Content text, IN in_State int)
BEGIN
  INSERT INTO ChatList(Sender, Reciver, Content, State) VALUES (in_Sender, in_Reciver, in_Content, in_State);
END //
DELIMITER ;

-- Conversations and their ratings (AdminPage, IM/PoseKfleave, vote).
CREATE TABLE TBL_evaluat (
  id int AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  SessionID varchar(50),
  Num int,
  Vistorid varchar(100),
  Userid varchar(50),
  Evaluat int,
  Advice varchar(500),
  Time int,
  StartTime int,
  EndTime int,
  Srcurl varchar(500),
  Webpage varchar(500),
  IP varchar(50),
  VistorCity varchar(150),
  StartType int,
  EndType int,
  LogDate datetime,
  deletestatus int DEFAULT 0
);

-- == issue 3: visitor side ==
-- Agents (all columns that the kept files use).
CREATE TABLE IF NOT EXISTS tbl_user (
  Id int AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  logname varchar(50),
  password varchar(100),
  name varchar(50),
  viewname varchar(50),
  department int,
  Extension varchar(50),
  state int DEFAULT 0,
  showstate int DEFAULT 0,
  activestate int DEFAULT 0,
  sequence int DEFAULT 0,
  Logintype int DEFAULT 0,
  Telephone varchar(50),
  Mobilephone varchar(50),
  Email varchar(100),
  msn varchar(100),
  qq varchar(50),
  ImageUrl varchar(500),
  rights varchar(500),
  functions varchar(50),
  LinManPower varchar(50),
  LinManPower2 varchar(50),
  UUID varchar(100),
  GeTuiCID varchar(100),
  cloudlogname varchar(100),
  updatetime datetime
);

-- Visitors, written by AdminPage's sweep; read by sendacc, getdata and DORDERIO.funsub.
CREATE TABLE IF NOT EXISTS tbl_vistor (
  id int AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  Type int,
  Vistorid varchar(100),
  Name varchar(200),
  Srcurl varchar(1000),
  Keyword varchar(500),
  IP varchar(50),
  VistorCity varchar(150),
  webnum int DEFAULT 0,
  Weblastusername varchar(50),
  addtime datetime,
  Updatetime datetime,
  CustomerType int,
  Officephone varchar(50),
  Officephone1 varchar(50),
  Mobilephone varchar(50),
  Mobilephone1 varchar(50),
  callnum int,
  remark varchar(1000)
);

-- Pages a visitor saw (AdminPage's sweep).
CREATE TABLE IF NOT EXISTS TBL_locus (
  id int AUTO_INCREMENT PRIMARY KEY,
  Enterid int,
  Vistorid varchar(100),
  Actime int,
  Webpage varchar(1000)
);

CREATE TABLE IF NOT EXISTS TBL_Dept (
  id int AUTO_INCREMENT PRIMARY KEY,
  deptname varchar(100)
);

-- Widget header image of a company (AOFAXKF, InviteBox).
CREATE TABLE IF NOT EXISTS tbl_vistorui (
  id int AUTO_INCREMENT PRIMARY KEY,
  enterid int,
  titleimage varchar(200)
);

-- Online/offline icons of a company (AOFAXKF).
CREATE TABLE IF NOT EXISTS TBL_kficon (
  id int AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  Onlineicon varchar(200),
  Officon varchar(200)
);

-- Call-back widget hours (AOFAXKF1) and seat rotation (getdata).
CREATE TABLE IF NOT EXISTS tbl_pagecallset (
  id int AUTO_INCREMENT PRIMARY KEY,
  isactive int,
  day int,
  today int,
  amtime varchar(10),
  amtotime varchar(10),
  pmtime varchar(10),
  pmtotime varchar(10),
  day1 int,
  today1 int,
  amtime1 varchar(10),
  amtotime1 varchar(10),
  pmtime1 varchar(10),
  pmtotime1 varchar(10),
  holidayfrom datetime,
  holidayto datetime,
  framestyle varchar(50),
  callintype varchar(10),
  userset varchar(500),
  currentseat varchar(50)
);

-- Invite popup style and title (InviteBox).
CREATE TABLE IF NOT EXISTS TBL_Invitebox (
  id int AUTO_INCREMENT PRIMARY KEY,
  enterid int,
  stylesrc varchar(100),
  Title varchar(200)
);

-- Company title of the chat window (client_Chat).
CREATE TABLE IF NOT EXISTS tbl_vistorad (
  id int AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  company varchar(200),
  companyintro text
);

-- Bottom ad bar (zdy_dbgg2).
CREATE TABLE IF NOT EXISTS tbl_vistorbottomad (
  id int AUTO_INCREMENT PRIMARY KEY,
  enterid int,
  content varchar(500),
  adlinkurl varchar(500),
  dbgtype int,
  adtype int DEFAULT 0,
  sequence int DEFAULT 0
);

-- == issue 4: visitor chat ==
-- Blacklisted visitors (IM_Isonline).
CREATE TABLE tbl_blacklist (
  id int AUTO_INCREMENT PRIMARY KEY,
  enterid int,
  vistorid varchar(100),
  state int DEFAULT 0,
  endtime datetime
);

-- Chat messages written by the sweep and by IM/GetChatRecord.
CREATE TABLE TBL_ChatList (
  id int AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  SessionID varchar(50),
  Userid varchar(50),
  Vistorid varchar(100),
  MsgType int,
  Content text,
  Fontcss varchar(100),
  RecordState int DEFAULT 0,
  Chattime int,
  LogDate datetime
);

-- Messages left by visitors (IM/KhMessage).
CREATE TABLE TBL_Message (
  id int AUTO_INCREMENT PRIMARY KEY,
  Enterid int,
  Vistorid varchar(100),
  Name varchar(100),
  Email varchar(100),
  Subject varchar(200),
  Content text,
  QQ varchar(50),
  MSN varchar(100),
  Company varchar(200),
  Phone varchar(50),
  Srcurl varchar(1000),
  Keyword varchar(200),
  Userid varchar(50),
  Time int,
  Webpage varchar(1000),
  IP varchar(50),
  VistorCity varchar(150),
  ReplyMode int,
  LyObject int,
  logdate datetime
);

-- Typing text cleared by PowerTalk_IM_ChatResponse when the message is sent.
CREATE TABLE web_vistor (
  id int AUTO_INCREMENT PRIMARY KEY,
  Enterid int,
  Vistorid2 varchar(100),
  tempmsg text
);

-- == issue 5: agent console ==
-- == issue 6: files ==
-- tbl_enterchatlist: agents' chat rows (voice and location pictures write here; funsub, imcontrol
-- read and copy them). Every column the kept code names; shared, identical wherever repeated.
CREATE TABLE IF NOT EXISTS tbl_enterchatlist (
  id INT AUTO_INCREMENT PRIMARY KEY,
  EnterID INT,
  Type INT,
  MsgType INT,
  Userid VARCHAR(100),
  Userid1 VARCHAR(100),
  Content TEXT,
  Fontcss VARCHAR(100),
  Chattime DATETIME,
  LogDate DATETIME,
  VoiceTime DOUBLE,
  SendTime VARCHAR(50),
  readuser VARCHAR(500),
  groupid VARCHAR(50),
  status INT DEFAULT 0,
  fromdevice VARCHAR(20),
  cid VARCHAR(100),
  chattimestamp BIGINT,
  UserName VARCHAR(100),
  ImageUrl VARCHAR(500)
) DEFAULT CHARSET=utf8mb4;


-- == issue 7: dial tasks and APIs ==
-- AutoDailTask.ashx, handle/task/*, handle/trunk/list.ashx, ordernotice.ashx, weibomsg.aspx.
-- Dates that the code writes as culture-formatted text (DateTime.Now.ToString()) are varchar.

CREATE TABLE IF NOT EXISTS tbl_enterpriseu (
  Id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Acount varchar(100),
  local_ipcode varchar(50),
  local_ldc varchar(50),
  SinaNickName varchar(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_autodialtask (
  Id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  TaskName varchar(255),
  startTime varchar(20),
  endtime varchar(20),
  ReDialQty int DEFAULT 0,
  IntervalTime int DEFAULT 0,
  ChannelQty int DEFAULT 0,
  AllowVirtual int DEFAULT 0,
  Trunks varchar(500) DEFAULT '',
  RoamTrunks varchar(500) DEFAULT '',
  Voicepath varchar(500) DEFAULT '',
  NoVoc int DEFAULT 0,
  PickSet int DEFAULT 0,
  NoIdleSet int DEFAULT 0,
  WaitVocPath varchar(500) DEFAULT '',
  ContentVocPath varchar(500) DEFAULT '',
  Picksort int DEFAULT 0,
  Priority int DEFAULT 0,
  SubmitType int DEFAULT 0,
  Workstatus int DEFAULT 0,
  UserID varchar(100),
  Addtime varchar(50),
  LogDate datetime,
  Rowid varchar(64),
  answermode int DEFAULT 0,
  Percent int DEFAULT 0,
  Upperlimit int DEFAULT 0,
  Resettime int DEFAULT 0,
  PlayTimes int DEFAULT 0,
  CallPeriodStartTime varchar(20) DEFAULT '',
  CallPeriodStartTime2 varchar(20) DEFAULT '',
  CallPeriodStartTime3 varchar(20) DEFAULT '',
  CallPeriodEndTime varchar(20) DEFAULT '',
  CallPeriodEndTime2 varchar(20) DEFAULT '',
  CallPeriodEndTime3 varchar(20) DEFAULT '',
  stopKeyValueStr varchar(255) DEFAULT '',
  limitChannelRestart int DEFAULT 0,
  outIVRProcessId int DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- the dialer engine moves finished tasks here, keeping their ids
CREATE TABLE IF NOT EXISTS tbl_autodialtask_history LIKE tbl_autodialtask;
ALTER TABLE tbl_autodialtask_history MODIFY Id int NOT NULL;   -- no AUTO_INCREMENT

CREATE TABLE IF NOT EXISTS tbl_autodialtaskdetail (
  Id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  TaskID int,
  Vistorid varchar(100) DEFAULT '',
  Khname varchar(255) DEFAULT '',
  Kharea varchar(100) DEFAULT '',
  Phone varchar(50),
  UserID varchar(100),
  Status int DEFAULT 0,
  LogDate datetime,
  Rowid varchar(64),
  NeedRecallDialtime int DEFAULT 0,
  KEY TaskID (TaskID)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_autodialtaskdetail_history LIKE tbl_autodialtaskdetail;
ALTER TABLE tbl_autodialtaskdetail_history MODIFY Id int NOT NULL;   -- no AUTO_INCREMENT

CREATE TABLE IF NOT EXISTS tbl_autodialuser (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  TaskID int,
  UserID varchar(100),
  sortNo int DEFAULT 0,
  LogDate datetime,
  IvrKey varchar(50)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_autodialuser_history LIKE tbl_autodialuser;
ALTER TABLE tbl_autodialuser_history MODIFY id int NOT NULL;   -- no AUTO_INCREMENT

CREATE TABLE IF NOT EXISTS tbl_autodialkey (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  TaskID int,
  `Key` int,
  Path varchar(500),
  Sort int
) DEFAULT CHARSET=utf8mb4;

-- read by the SMS sender (state 2 = to send)
CREATE TABLE IF NOT EXISTS tbl_sendsms (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  enterid int,
  content text,
  phone text,
  khname varchar(255),
  kharea varchar(255),
  sendtime varchar(50),
  state int DEFAULT 0,
  resendnum int DEFAULT 0,
  type int DEFAULT 0,
  deletestatus int DEFAULT 0,
  logdate varchar(50),
  adduserid varchar(100),
  messageid varchar(100),
  xh int
) DEFAULT CHARSET=utf8mb4;

-- written by the dialer engine; Calltime is the call's length in seconds
CREATE TABLE IF NOT EXISTS tbl_callrecord (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  AutodialTaskDetailid int,
  Calltime int DEFAULT 0,
  VoiceName varchar(500),
  phone varchar(50),
  Kharea varchar(100),
  khname varchar(255),
  extension varchar(50),
  seatid int,
  VistorId varchar(100),
  EnterID int,
  UserID varchar(100)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS call_status (
  no int NOT NULL PRIMARY KEY,
  channelType int DEFAULT 0,
  phonum varchar(50),
  username varchar(100),
  phone varchar(50),
  Kharea varchar(100),
  eventid2 varchar(100),
  VistorName varchar(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_channelbind (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Userid varchar(100),
  no int,
  TrunksType int,
  username varchar(500)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_userpicksort (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  channel int,
  UserID varchar(100),
  Extension varchar(50),
  EnterID int
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_ordernotice (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  enterid int,
  orderno varchar(100),
  url varchar(500),
  `describe` text,
  `status` int DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_weibo_friend (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idstr varchar(64),
  screen_name varchar(255),
  logname varchar(100)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_onduty (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  IsActive int DEFAULT 0,
  Userid varchar(100)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_weibochatlist (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  msgtype varchar(50),
  receiver_id varchar(64),
  receiver_name varchar(255),
  sender_id varchar(64),
  sender_name varchar(255),
  content text,
  contentdetail text,
  logname varchar(100),
  logdate varchar(50),
  fontcss varchar(100)
) DEFAULT CHARSET=utf8mb4;

-- == issue 8: IM ==
-- tbl_groupuser: an agent's groups (imcontrol joinChan joins one IM channel per GroupID).
CREATE TABLE IF NOT EXISTS tbl_groupuser (
  id INT AUTO_INCREMENT PRIMARY KEY,
  GroupID INT,
  userID VARCHAR(100),
  EnterID INT
) DEFAULT CHARSET=utf8mb4;
