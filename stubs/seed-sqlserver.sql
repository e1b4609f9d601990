-- Seed for the SQL Server stand-in's database (a SQLite file): two SQL Server-shaped tables with a
-- few rows and one index. Run with: sqlite3 sqlserver.db < stubs/seed-sqlserver.sql
CREATE TABLE Customers (
	CustomerId int NOT NULL,
	Name varchar(50) NOT NULL,
	City nvarchar(40) NULL,
	Balance decimal(10,2) NULL,
	Joined datetime NULL
);
CREATE INDEX IX_Customers_Name ON Customers (Name, City);
INSERT INTO Customers VALUES (1, 'Zhang San', 'Beijing', 1200.5, '2005-10-27 09:30:00');
INSERT INTO Customers VALUES (2, 'O''Brien', NULL, 0, '2006-01-15 14:05:59');
INSERT INTO Customers VALUES (3, 'Li Si', 'Shanghai', NULL, NULL);

CREATE TABLE Orders (
	OrderId int NOT NULL,
	CustomerId int NOT NULL,
	Amount float NULL,
	Note text NULL,
	OrderDate datetime NOT NULL
);
INSERT INTO Orders VALUES (10, 1, 99.95, 'first order', '2005-11-01 08:00:00');
INSERT INTO Orders VALUES (11, 2, 15, NULL, '2006-02-03 17:45:10');
