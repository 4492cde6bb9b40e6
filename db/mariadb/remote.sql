-- dorvevia.basic CMySQL reads its SQL by code from jtsqlsqla ({0}, {1}, quoted or not, are its arguments, run as parameters);
-- dorvevia.remote CRemote keeps users, sessions and upgrade files in the tables below.
CREATE TABLE IF NOT EXISTS jtsqlsqla (
  sqlcd VARCHAR(10) NOT NULL,
  sqlno INT NOT NULL DEFAULT 0,
  dbacd INT NOT NULL DEFAULT 0,
  sqlvl TEXT NOT NULL,
  PRIMARY KEY (sqlcd, sqlno)
);

CREATE TABLE IF NOT EXISTS jtusrinfa (
  usrno INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  usrid VARCHAR(50) NOT NULL UNIQUE,
  usrnm VARCHAR(100) NOT NULL,
  usrpw VARCHAR(100) NOT NULL,
  chkdt DATETIME NULL
);

CREATE TABLE IF NOT EXISTS jtusrsesa (
  sescd VARCHAR(64) NOT NULL PRIMARY KEY,
  usrno INT NOT NULL,
  regdt DATETIME NOT NULL,
  enddt DATETIME NOT NULL,
  chkdt DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS jtupglsta (
  upgid VARCHAR(20) NOT NULL,
  subid VARCHAR(20) NOT NULL,
  upgkd VARCHAR(20) NOT NULL,
  filnm VARCHAR(200) NOT NULL,
  patvl VARCHAR(400) NOT NULL,
  regdt DATETIME NOT NULL,
  PRIMARY KEY (upgid, subid)
);

REPLACE INTO jtsqlsqla (sqlcd, sqlno, dbacd, sqlvl) VALUES
('USRINFINPS', 0, 0, ' Select A.usrno, A.usrid, A.usrnm, A.usrpw From jtusrinfa A Where A.usrid = ''{0}'' '),
('USRSESINPI', 0, 0, ' Insert Into jtusrsesa (usrno, sescd, regdt, enddt, chkdt) Values ({0}, ''{1}'', Now(), Now() + Interval 1 Day, Now()) '),
('USRSESCHKS', 0, 0, ' Select A.usrno, B.usrid, B.usrnm, A.sescd, A.regdt, A.enddt, A.chkdt From jtusrsesa A Join jtusrinfa B On B.usrno = A.usrno Where A.sescd = ''{0}'' And A.enddt > Now() '),
('USRSESOUTD', 0, 0, ' Delete From jtusrsesa Where sescd = ''{0}'' '),
('USRINFCHKU', 0, 0, ' Update jtusrinfa Set chkdt = Now() Where usrno = {0} '),
('UPGFILPATS', 0, 0, ' Select A.patvl From jtupglsta A Where A.upgid = ''{0}'' And A.subid = ''{1}'' '),
('UPGLSTGETS', 0, 0, ' Select A.upgid, A.subid, A.filnm From jtupglsta A Where A.upgkd = ''{0}'' And A.regdt > ''{1}'' Order By A.regdt Desc ');

INSERT IGNORE INTO jtusrinfa (usrno, usrid, usrnm, usrpw) VALUES (1, 'sydevo', 'SydeVo', 'sydevo');
