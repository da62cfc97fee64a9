-- The program's MariaDB schema. run.sh start loads it on every start: tables are created when
-- missing, and the dictionary types that the code reads and the first admin are added when missing.
SET NAMES utf8mb4;

-- system users, roles, functions, dictionaries, logs
CREATE TABLE IF NOT EXISTS SystemUser (
  Id varchar(32) PRIMARY KEY, LoginName varchar(50) NOT NULL UNIQUE, UserName varchar(50), PasswordHash char(64) NOT NULL,
  Salt varchar(32) NOT NULL, Phone varchar(30), Email varchar(100), IsEnabled bit NOT NULL DEFAULT 1, Remark varchar(500),
  CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS UserToken (Id varchar(32) PRIMARY KEY, UserId varchar(32) NOT NULL, ExpireTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS Role (Id varchar(32) PRIMARY KEY, Name varchar(50) NOT NULL, Remark varchar(500), CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS UserRole (Id int AUTO_INCREMENT PRIMARY KEY, UserId varchar(32) NOT NULL, RoleId varchar(32) NOT NULL);
CREATE TABLE IF NOT EXISTS `Function` (
  Id varchar(32) PRIMARY KEY, Name varchar(50) NOT NULL, Code varchar(50), ParentId varchar(32), Url varchar(200),
  Icon varchar(100), Sort int NOT NULL DEFAULT 0, IsMenu bit NOT NULL DEFAULT 1, Remark varchar(500));
CREATE TABLE IF NOT EXISTS RoleFunction (Id int AUTO_INCREMENT PRIMARY KEY, RoleId varchar(32) NOT NULL, FunctionId varchar(32) NOT NULL);
CREATE TABLE IF NOT EXISTS DictType (Id int AUTO_INCREMENT PRIMARY KEY, Type varchar(50) NOT NULL UNIQUE, TypeName varchar(100), Remark varchar(500));
CREATE TABLE IF NOT EXISTS DictionaryItem (
  Id int AUTO_INCREMENT PRIMARY KEY, DictType varchar(50) NOT NULL, Code varchar(50) NOT NULL, Name varchar(100) NOT NULL,
  Sort int NOT NULL DEFAULT 0, Remark varchar(500));
CREATE TABLE IF NOT EXISTS Log (
  Id int AUTO_INCREMENT PRIMARY KEY, Date datetime NOT NULL, Thread varchar(255), Level varchar(50), Logger varchar(255),
  Message varchar(4000), Exception varchar(4000));
CREATE TABLE IF NOT EXISTS OperationLog (
  Id int AUTO_INCREMENT PRIMARY KEY, CommandName varchar(100), Content text, Operator varchar(50), CreateTime datetime NOT NULL);


-- companies, site parameters, weighbridges and their equipment, printers, radiation products
CREATE TABLE IF NOT EXISTS Company (
  Id int AUTO_INCREMENT PRIMARY KEY, Name varchar(100) NOT NULL, Code varchar(50), Contact varchar(50), Phone varchar(30),
  Address varchar(200), Remark varchar(500), CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS AdmittanceSetting (Id int AUTO_INCREMENT PRIMARY KEY, StartTime time NOT NULL, EndTime time NOT NULL, Remark varchar(500));
CREATE TABLE IF NOT EXISTS SystemParameters (
  Id int AUTO_INCREMENT PRIMARY KEY, SiteName varchar(100), TareValidDays int NOT NULL DEFAULT 0, WeighingIntervalMinutes int NOT NULL DEFAULT 0,
  QueueCallCount int NOT NULL DEFAULT 0, EntryValidHours int NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS WeighingSetting (
  Id int AUTO_INCREMENT PRIMARY KEY, Type int NOT NULL UNIQUE, WeighbridgeIds varchar(500), IsCheckRadiation bit NOT NULL DEFAULT 0,
  IsNeedSignature bit NOT NULL DEFAULT 0, IsPrint bit NOT NULL DEFAULT 0, MaxWeight decimal(18,3));
CREATE TABLE IF NOT EXISTS Weighbridge (
  Id int AUTO_INCREMENT PRIMARY KEY, Name varchar(100) NOT NULL, Code varchar(50), Location varchar(50), ConnectionType int NOT NULL DEFAULT 2,
  RemoteHostAddress varchar(100), Port int, IsUsing bit NOT NULL DEFAULT 1, PendingRequest varchar(50), Remark varchar(500),
  CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS WeighbridgeEquipment (
  Id int AUTO_INCREMENT PRIMARY KEY, WeighbridgeId int NOT NULL, Name varchar(100) NOT NULL, DeviceType varchar(50),
  RemoteHostAddress varchar(100), Port int, Remark varchar(500), KEY (WeighbridgeId));
CREATE TABLE IF NOT EXISTS Printer (
  Id int AUTO_INCREMENT PRIMARY KEY, Name varchar(100) NOT NULL, WeighbridgeId int, RemoteHostAddress varchar(100), Port int, Remark varchar(500));
CREATE TABLE IF NOT EXISTS RadiationProduct (
  Id int AUTO_INCREMENT PRIMARY KEY, ProductCode varchar(50), ProductName varchar(100) NOT NULL, Remark varchar(500), CreateTime datetime NOT NULL);

-- WeChat users, their sessions and permissions, web accounts
CREATE TABLE IF NOT EXISTS WeChatUser (
  Id int AUTO_INCREMENT PRIMARY KEY, OpenId varchar(64) UNIQUE, WorkUserId varchar(64) UNIQUE, Name varchar(50),
  PhoneNumber varchar(30), UserType int NOT NULL DEFAULT 1, NickName varchar(100), AvatarUrl varchar(500),
  IsInBlackList bit NOT NULL DEFAULT 0, CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS WeChatPermission (Id int AUTO_INCREMENT PRIMARY KEY, WeChatUserId int NOT NULL, CompanyId int NOT NULL);
CREATE TABLE IF NOT EXISTS WeixinSession (Id varchar(32) PRIMARY KEY, OpenId varchar(64) NOT NULL, SessionKey varchar(64) NOT NULL, ExpireTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS WebAccountConfig (
  Id int AUTO_INCREMENT PRIMARY KEY, Account varchar(50) NOT NULL UNIQUE, Name varchar(50), PhoneNumber varchar(30),
  CompanyName varchar(100), Remark varchar(500), CreateTime datetime NOT NULL);

-- shipping lists (派车单) and their queue (QueueOrder per weighbridge)
CREATE TABLE IF NOT EXISTS ShippingList (
  Id int AUTO_INCREMENT PRIMARY KEY, AggregateRootId varchar(36), PlateNo varchar(20) NOT NULL, DriverName varchar(50), DriverPhone varchar(30),
  WeChatUserId int, CompanyId int, PurchaseCaseNumber varchar(50), ProductCode varchar(50), ProductName varchar(100),
  DistinguishingCode varchar(50), PlantSaleCode varchar(50), ContainerNo varchar(50), TransportType int NOT NULL DEFAULT 1,
  WeighbridgeId int, WeighingType int NOT NULL, IsSideWeighing int NOT NULL DEFAULT 0,
  FirstWeight decimal(18,3), FirstWeighingTime datetime, SecondWeight decimal(18,3), SecondWeighingTime datetime,
  NetWeight decimal(18,3), ErpNetWeight decimal(18,3), Status int NOT NULL DEFAULT 1, QueueOrder int,
  FirstWeighingPicture varchar(200), SecondWeighingPicture varchar(200), SignaturePicture varchar(200),
  ErpWriteBackTime datetime, DeliverConfirmTime datetime, ReceiveConfirmTime datetime, Remark varchar(500), Creator varchar(50),
  CreateTime datetime NOT NULL, KEY (PlateNo), KEY (WeighbridgeId, Status), KEY (WeChatUserId), KEY (AggregateRootId));

-- enterprise WeChat users and the ERP departments they may see; ship papers linked to shipping lists
CREATE TABLE IF NOT EXISTS EnterpriseWeChat (
  Id int AUTO_INCREMENT PRIMARY KEY, UserId varchar(64) NOT NULL UNIQUE, Name varchar(50) NOT NULL, Phone varchar(30), DeptNo varchar(20),
  Remark varchar(500), CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS EnterpriseWeChatPermissions (Id int AUTO_INCREMENT PRIMARY KEY, EnterpriseWeChatId int NOT NULL UNIQUE);
CREATE TABLE IF NOT EXISTS EnterpriseWeChatDepartment (
  Id int AUTO_INCREMENT PRIMARY KEY, EnterpriseWeChatPermissionsId int NOT NULL, DeptNo varchar(20) NOT NULL,
  UNIQUE KEY (EnterpriseWeChatPermissionsId, DeptNo));
CREATE TABLE IF NOT EXISTS ShippingListShipPaper (
  Id int AUTO_INCREMENT PRIMARY KEY, ShippingListId int NOT NULL, ShipPaperNo varchar(30) NOT NULL, LinkTime datetime NOT NULL,
  KEY (ShippingListId, LinkTime));

-- entry applications, face devices, the face library, whitelists, access and attendance records
CREATE TABLE IF NOT EXISTS EntryApplication (
  Id int AUTO_INCREMENT PRIMARY KEY, AggregateRootId varchar(32) NOT NULL UNIQUE, WeChatUserId int, CompanyId int NOT NULL,
  CompanyName varchar(100), EntryType varchar(50), EntryGate varchar(50), EntryDate date NOT NULL, EntryPeriod varchar(50),
  Days int NOT NULL DEFAULT 1, Reason varchar(500), CreateTime datetime NOT NULL, KEY (CompanyId));
CREATE TABLE IF NOT EXISTS EntryApplicationDriver (
  Id int AUTO_INCREMENT PRIMARY KEY, EntryApplicationId int NOT NULL, DriverName varchar(50) NOT NULL, IdNumber varchar(30) NOT NULL,
  Phone varchar(30), FaceSendStatus int NOT NULL DEFAULT 0, KEY (EntryApplicationId), KEY (IdNumber));
CREATE TABLE IF NOT EXISTS EntryApplicationPlate (Id int AUTO_INCREMENT PRIMARY KEY, EntryApplicationId int NOT NULL, PlateNo varchar(20) NOT NULL, KEY (EntryApplicationId));
CREATE TABLE IF NOT EXISTS FaceEquipment (
  Id int AUTO_INCREMENT PRIMARY KEY, DeviceId varchar(50) NOT NULL UNIQUE, Name varchar(100) NOT NULL, EquipmentType int NOT NULL,
  EntranceAndExit int NOT NULL, BelongingGate varchar(50), RemoteHostAddress varchar(100), Port int, LaneId int, Remark varchar(500),
  CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS FaceLibrary (
  Id int AUTO_INCREMENT PRIMARY KEY, WeChatUserId int NOT NULL, FacePicture varchar(200) NOT NULL, VerificationStatus int NOT NULL DEFAULT 0,
  FaceSendStatus int NOT NULL DEFAULT 0, CreateTime datetime NOT NULL, KEY (WeChatUserId));
CREATE TABLE IF NOT EXISTS FaceSend (
  Id int AUTO_INCREMENT PRIMARY KEY, FaceLibraryId int NOT NULL, FaceEquipmentId int NOT NULL, FaceSendStatus int NOT NULL DEFAULT 0,
  UpdateTime datetime NOT NULL, UNIQUE KEY (FaceLibraryId, FaceEquipmentId));
CREATE TABLE IF NOT EXISTS UserWhitelist (
  Id int AUTO_INCREMENT PRIMARY KEY, Name varchar(50) NOT NULL, IdNumber varchar(30) NOT NULL UNIQUE, Phone varchar(30),
  CompanyName varchar(100), Remark varchar(500), CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS AccessControlRecord (
  Id int AUTO_INCREMENT PRIMARY KEY, DeviceId varchar(50) NOT NULL, EmployeeNo varchar(50), RecordDate datetime NOT NULL,
  RemoteHostAddress varchar(100), Picture varchar(200), CreateTime datetime NOT NULL, KEY (DeviceId));
CREATE TABLE IF NOT EXISTS AttendanceRecord (
  Id varchar(32) PRIMARY KEY, EmployeeNo varchar(50) NOT NULL, EmployeeName varchar(50), AttendanceType int NOT NULL, DataSource int NOT NULL,
  AttendanceTime datetime NOT NULL, DeviceId varchar(50), Remark varchar(500), IsSynced bit NOT NULL DEFAULT 0, SyncTime datetime,
  CreateTime datetime NOT NULL);

-- lanes, lane equipment, lane white and black lists, lane records
CREATE TABLE IF NOT EXISTS Lane (Id int AUTO_INCREMENT PRIMARY KEY, Name varchar(50) NOT NULL, Remark varchar(500), CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS LaneEquipment (
  Id int AUTO_INCREMENT PRIMARY KEY, LaneId int NOT NULL, Name varchar(50) NOT NULL, DeviceId varchar(64) NOT NULL UNIQUE,
  RemoteHostAddress varchar(50), Port int, Direction int NOT NULL, Remark varchar(500), CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS LaneList (
  Id int AUTO_INCREMENT PRIMARY KEY, ListType int NOT NULL, PlateNo varchar(20) NOT NULL, CompanyId int, WeChatUserId int,
  StartTime datetime, EndTime datetime, Remark varchar(500), CreateTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS LaneRecord (
  Id int AUTO_INCREMENT PRIMARY KEY, LaneEquipmentId int NOT NULL, CarNoRecognitionDeviceId varchar(64) NOT NULL,
  PlateNo varchar(20), RecordDate datetime NOT NULL, EntryApplicationId int, EmployeeNo varchar(50), CameraPicture varchar(200),
  PlateNoPicture varchar(200), FaceEquipmentId char(36), FaceRecognitionTime datetime, FacePicture varchar(200));

-- the dictionary types that the drop-downs and entry applications read; their items are the site's own data
INSERT IGNORE INTO DictType (Type, TypeName) VALUES ('EntryGate', '所属门'), ('LaneType', '车道类型'), ('LaneDirection', '车道方向'),
  ('WeighbridgeLocation', '地磅位置'), ('WeighEquipmentType', '地磅类型'), ('LaneEquipmentType', '车道设备类型'), ('SerialPort', '串口号'),
  ('BaudRate', '波特率'), ('DataBit', '数据位'), ('Checks', '校验'), ('EntryType', '车辆类型'), ('EntryPeriod', '进厂时段'), ('EntryDays', '进厂天数');

-- the first admin
INSERT IGNORE INTO SystemUser (Id, LoginName, UserName, PasswordHash, Salt, IsEnabled, CreateTime)
VALUES ('admin', 'admin', '系统管理员', SHA2('adminAdmin@123', 256), 'admin', 1, NOW());
