-- Stand-in for the plant's ERP database, which these machines don't have: only the ERP tables that
-- the ERP proxy (src/Proxy) reads or writes, with a few sample rows each. run.sh start loads it into
-- the database "erp" (connection string "Erp" in Web.config) on every start.
SET NAMES utf8mb4;

-- step 4: purchase contract lines and product storerooms
CREATE TABLE IF NOT EXISTS PurchaseContractItem (
  ContractNo varchar(50) NOT NULL, LineNo int NOT NULL, ProductCode varchar(50) NOT NULL, ProductName varchar(100) NOT NULL,
  RemarkCode varchar(50), SupplierName varchar(100), Quantity decimal(18,3) NOT NULL DEFAULT 0, Unit varchar(10),
  PRIMARY KEY (ContractNo, LineNo));
INSERT IGNORE INTO PurchaseContractItem VALUES
  ('CG2021001', 1, 'M001', '铁矿石', 'A1', '甲矿业公司', 5000, '吨'),
  ('CG2021001', 2, 'M002', '焦炭', 'B1', '甲矿业公司', 1200, '吨'),
  ('CG2021002', 1, 'M003', '石灰石', 'C1', '乙建材公司', 800, '吨');
CREATE TABLE IF NOT EXISTS ProductStoreroom (
  ProductCode varchar(50) NOT NULL, RemarkCode varchar(50) NOT NULL, StoreroomCode varchar(50) NOT NULL, StoreroomName varchar(100),
  StockLabel varchar(50), StockQuantity decimal(18,3) NOT NULL DEFAULT 0, PRIMARY KEY (ProductCode, RemarkCode, StoreroomCode));
INSERT IGNORE INTO ProductStoreroom VALUES
  ('M001', 'A1', 'K01', '一号原料库', 'YL-K01-A1', 3200),
  ('M001', 'A1', 'K02', '二号原料库', 'YL-K02-A1', 900),
  ('M002', 'B1', 'K03', '焦炭库', 'YL-K03-B1', 450);
