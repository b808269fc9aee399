-- Schema of the program (MariaDB, utf8mb4). Loaded by services.sh.

-- == issue 2: build ==

-- == issue 3: visitor side ==

-- == issue 4: visitor chat ==

-- == issue 5: agent console ==

-- == issue 6: files ==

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
