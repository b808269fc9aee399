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
-- Visitors: written by the idle sweep (AdminPage.FilterWeb_Vistor), read by sendacc.aspx.
CREATE TABLE IF NOT EXISTS tbl_vistor (
  id int AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  Type int,
  Vistorid varchar(100),
  Name varchar(100),
  Srcurl varchar(500),
  Keyword varchar(200),
  IP varchar(50),
  VistorCity varchar(150),
  webnum int DEFAULT 0,
  Weblastusername varchar(50),
  addtime datetime,
  Updatetime datetime,
  CustomerType int,
  callnum int,
  remark varchar(500),
  Officephone varchar(50),
  Officephone1 varchar(50),
  Mobilephone varchar(50),
  Mobilephone1 varchar(50)
);

-- == issue 4: visitor chat ==

-- == issue 5: agent console ==
-- Agents (seats). Columns of every kept file that reads or writes tbl_user / TBL_User.
CREATE TABLE IF NOT EXISTS tbl_user (
  id int AUTO_INCREMENT PRIMARY KEY,
  EnterID int,
  logname varchar(100),
  password varchar(100),
  name varchar(100),
  viewname varchar(100),
  department int,
  sequence int,
  state int DEFAULT 0,
  Logintype int DEFAULT 0,
  ActiveState int DEFAULT 0,
  showstate int DEFAULT 0,
  updatetime datetime,
  rights text,
  functions text,
  LinManPower text,
  LinManPower2 text,
  Extension varchar(50),
  Telephone varchar(50),
  Mobilephone varchar(50),
  Email varchar(100),
  msn varchar(100),
  qq varchar(50),
  ImageUrl varchar(500),
  cloudlogname varchar(100),
  UUID varchar(100),
  GeTuiCID varchar(100)
);

-- Departments of the seat tree (node, AOFAXKF).
CREATE TABLE IF NOT EXISTS TBL_Dept (
  id int AUTO_INCREMENT PRIMARY KEY,
  deptname varchar(100)
);

-- == issue 6: files ==
-- tbl_user: every column the kept code names (shared with other issues; identical wherever repeated).
CREATE TABLE IF NOT EXISTS tbl_user (
  id INT AUTO_INCREMENT PRIMARY KEY,
  logname VARCHAR(100),
  name VARCHAR(100),
  password VARCHAR(100),
  enterid INT,
  state INT DEFAULT 0,
  showstate INT DEFAULT 0,
  activestate INT DEFAULT 0,
  department INT,
  sequence INT,
  viewname VARCHAR(100),
  cloudlogname VARCHAR(100),
  updatetime DATETIME,
  Logintype INT,
  UUID VARCHAR(100),
  GeTuiCID VARCHAR(100),
  ImageUrl VARCHAR(500),
  LinManPower VARCHAR(500),
  LinManPower2 VARCHAR(500),
  functions VARCHAR(500),
  rights VARCHAR(500),
  Extension VARCHAR(50),
  Email VARCHAR(100),
  Mobilephone VARCHAR(50),
  Telephone VARCHAR(50),
  msn VARCHAR(100),
  qq VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;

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

-- == issue 8: IM ==
-- tbl_user: every column the kept code names (shared with other issues; identical wherever repeated).
CREATE TABLE IF NOT EXISTS tbl_user (
  id INT AUTO_INCREMENT PRIMARY KEY,
  logname VARCHAR(100),
  name VARCHAR(100),
  password VARCHAR(100),
  enterid INT,
  state INT DEFAULT 0,
  showstate INT DEFAULT 0,
  activestate INT DEFAULT 0,
  department INT,
  sequence INT,
  viewname VARCHAR(100),
  cloudlogname VARCHAR(100),
  updatetime DATETIME,
  Logintype INT,
  UUID VARCHAR(100),
  GeTuiCID VARCHAR(100),
  ImageUrl VARCHAR(500),
  LinManPower VARCHAR(500),
  LinManPower2 VARCHAR(500),
  functions VARCHAR(500),
  rights VARCHAR(500),
  Extension VARCHAR(50),
  Email VARCHAR(100),
  Mobilephone VARCHAR(50),
  Telephone VARCHAR(50),
  msn VARCHAR(100),
  qq VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;

-- tbl_groupuser: an agent's groups (imcontrol joinChan joins one IM channel per GroupID).
CREATE TABLE IF NOT EXISTS tbl_groupuser (
  id INT AUTO_INCREMENT PRIMARY KEY,
  GroupID INT,
  userID VARCHAR(100),
  EnterID INT
) DEFAULT CHARSET=utf8mb4;
