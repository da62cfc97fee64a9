-- Stand-in for the plant's ERP database, which these machines don't have: only the ERP tables that
-- the ERP proxy (src/Proxy) reads or writes, with a few sample rows each. run.sh start loads it into
-- the database "erp" (connection string "Erp" in Web.config) on every start.
SET NAMES utf8mb4;

-- purchase contract lines and product storerooms
CREATE TABLE IF NOT EXISTS PurchaseContractItem (
  ContractNo varchar(50) NOT NULL, LineNo int NOT NULL, ProductCode varchar(50) NOT NULL, ProductName varchar(100) NOT NULL,
  RemarkCode varchar(50), SupplierName varchar(100), Quantity decimal(18,3) NOT NULL DEFAULT 0, Unit varchar(10),
  PRIMARY KEY (ContractNo, LineNo));
INSERT IGNORE INTO PurchaseContractItem VALUES
  ('CG2021001', 1, 'M001', '铁矿石', 'A1', '甲矿业公司', 5000, '吨'),
  ('CG2021001', 2, 'M002', '焦炭', 'B1', '甲矿业公司', 1200, '吨');
CREATE TABLE IF NOT EXISTS ProductStoreroom (
  ProductCode varchar(50) NOT NULL, RemarkCode varchar(50) NOT NULL, StoreroomCode varchar(50) NOT NULL, StoreroomName varchar(100),
  StockLabel varchar(50), StockQuantity decimal(18,3) NOT NULL DEFAULT 0, PRIMARY KEY (ProductCode, RemarkCode, StoreroomCode));
INSERT IGNORE INTO ProductStoreroom VALUES
  ('M001', 'A1', 'K01', '一号原料库', 'YL-K01-A1', 3200),
  ('M001', 'A1', 'K02', '二号原料库', 'YL-K02-A1', 900);

-- departments, ship papers, distinguishing codes, plants, containers, products, the SLSM weight scale, railway bills
CREATE TABLE IF NOT EXISTS Department (DeptNo varchar(20) PRIMARY KEY, DeptName varchar(100) NOT NULL);
INSERT IGNORE INTO Department VALUES ('1','集团公司'),('12','销售公司'),('121','华南销售部'),('122','华北销售部'),('35','外协单位'),('351','外协一队');
CREATE TABLE IF NOT EXISTS ShipPaper (
  No varchar(30) PRIMARY KEY, CarNo varchar(20), IsSellDomwstically bit NOT NULL DEFAULT 1, CutomerName varchar(100),
  ShipmentDate datetime NOT NULL, TransportationManagementOffice varchar(100), WarehouseManagementUnit varchar(100),
  Carrier varchar(100), LoadingAndOutgoingPort varchar(100), Total varchar(20), TotalNetWeight varchar(20),
  TotalGrossWeight varchar(20), CarDealership varchar(100), DeliveryMethod varchar(50));
INSERT IGNORE INTO ShipPaper VALUES
  ('SP2021030501','粤A00003',1,'广州客户甲','2021-03-05','广州运管所','成品一库','汽运车队','黄埔港',20,30.5,31.2,'车队甲','汽运'),
  ('SP2021030502','粤A00003',0,'香港客户乙','2021-03-06','广州运管所','成品二库','汽运车队','南沙港',10,15,15.4,'车队甲','汽运'),
  ('SP2021030601','粤B12345',1,'深圳客户丙','2021-03-06','深圳运管所','成品一库','铁路货运','平湖站',40,60,61.5,'车队乙','铁路');
CREATE TABLE IF NOT EXISTS ShipPaperProduct (
  Id int AUTO_INCREMENT PRIMARY KEY, ShipPaperNo varchar(30) NOT NULL, ProductNo varchar(30), ProductName varchar(100),
  Quantity decimal(18,3), NetWeight decimal(18,3), GrossWeight decimal(18,3));
INSERT IGNORE INTO ShipPaperProduct VALUES (1,'SP2021030501','P1001','不锈钢卷',10,15.2,15.6),(2,'SP2021030501','P1002','不锈钢板',10,15.3,15.6);
CREATE TABLE IF NOT EXISTS DistinguishingCode (CodeItem varchar(30) PRIMARY KEY, CodeName varchar(100) NOT NULL, CodeType varchar(50));
INSERT IGNORE INTO DistinguishingCode VALUES ('C01','钢卷类','产品类别'),('W01','按过磅重量确认','确认重量依据');
CREATE TABLE IF NOT EXISTS Plant (
  Id int AUTO_INCREMENT PRIMARY KEY, PlantCode varchar(30) NOT NULL, PlantName varchar(100), ProductNo varchar(30), SaleCode varchar(30));
INSERT IGNORE INTO Plant VALUES (1,'PL01','304冷轧','P1001','S01'),(2,'PL02','316冷轧','P1001','S02');
CREATE TABLE IF NOT EXISTS Container (
  Id int AUTO_INCREMENT PRIMARY KEY, ContainerCode varchar(30) NOT NULL, ContainerName varchar(100), PlantSaleCode varchar(30), ContractNo varchar(50));
INSERT IGNORE INTO Container VALUES (1,'BX01','木箱','S01','HT2021001'),(2,'BX02','铁架','S01','HT2021002'),(3,'BX03','托盘','S02',NULL);
CREATE TABLE IF NOT EXISTS AllProduct (ProductNo varchar(30) PRIMARY KEY, ProductName varchar(100) NOT NULL, Specification varchar(100), Unit varchar(20));
INSERT IGNORE INTO AllProduct VALUES ('P1001','不锈钢卷','2.0mm','吨'),('P2001','铁合金','块状','吨');
CREATE TABLE IF NOT EXISTS SLSMWeightScale (
  Id int AUTO_INCREMENT PRIMARY KEY, AggregateRootId varchar(36) UNIQUE, ShippingListId int, CarNo varchar(20),
  ContractNo varchar(50), ProductNo varchar(30), ProductName varchar(100), GrossWeight decimal(18,3), TareWeight decimal(18,3),
  NetWeight decimal(18,3), WeighTime datetime, IsConfirmed bit NOT NULL DEFAULT 0, IsDelivered bit NOT NULL DEFAULT 0,
  IsReceived bit NOT NULL DEFAULT 0, UpdateTime datetime);
INSERT IGNORE INTO SLSMWeightScale (Id, CarNo, ContractNo, ProductNo, ProductName, GrossWeight, TareWeight, NetWeight, WeighTime, UpdateTime)
  VALUES (157,'粤A00003','HT2021001','P1001','不锈钢卷',45.6,15.1,30.5,'2021-03-05 10:20:00','2021-03-05 10:20:00');
CREATE TABLE IF NOT EXISTS TransportationBill (
  BillNo varchar(30) PRIMARY KEY, ShipPaperNo varchar(30) NOT NULL, WagonNo varchar(30), FromStation varchar(50),
  ToStation varchar(50), Weight decimal(18,3), BillDate datetime);
INSERT IGNORE INTO TransportationBill VALUES ('TB0001','SP2021030601','C6412345','平湖站','郑州北站',60,'2021-03-06');

-- the ERP's gate attendance, which api/attendanceRecord/manualSyncAttendanceRecord writes
CREATE TABLE IF NOT EXISTS HrAttendance (
  Id varchar(32) PRIMARY KEY, EmployeeNo varchar(50) NOT NULL, EmployeeName varchar(50), AttendanceType int NOT NULL,
  AttendanceTime datetime NOT NULL, SyncTime datetime NOT NULL);
