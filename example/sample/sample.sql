-- Tables and rows of the sample solution (solution.json). Run once by the example when its database is new.
CREATE TABLE Categories (CategoryId INTEGER PRIMARY KEY, Name TEXT NOT NULL);
CREATE TABLE SubCategories (SubCategoryId INTEGER PRIMARY KEY, CategoryId INTEGER NOT NULL, Name TEXT NOT NULL);
CREATE TABLE Products (
    ProductId INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    Description TEXT,
    Active INTEGER,
    InStock INTEGER,
    Secret TEXT,
    CategoryId INTEGER,
    SubCategoryId INTEGER,
    Photo BLOB,
    ManualName TEXT,
    ManualData BLOB,
    SheetName TEXT,
    SheetKey TEXT,
    AvailableFrom TEXT,
    AvailableTo TEXT,
    MinQty INTEGER,
    MaxQty INTEGER,
    Sku TEXT,
    Link TEXT,
    Quantity INTEGER,
    UnitPrice REAL,
    Total REAL,
    Note TEXT,
    Status TEXT,
    ChangeCount INTEGER
);
CREATE TABLE Reviews (ReviewId INTEGER PRIMARY KEY, ProductId INTEGER NOT NULL, Rating INTEGER, Comment TEXT);
CREATE TABLE Orders (OrderId INTEGER PRIMARY KEY, ProductId INTEGER NOT NULL, Customer TEXT, Quantity INTEGER);
CREATE TABLE Comments (CommentId INTEGER PRIMARY KEY, ProductId INTEGER NOT NULL, ParentId INTEGER, Author TEXT, Text TEXT);
CREATE TABLE Quotes (QuoteId INTEGER PRIMARY KEY, ProductName TEXT, Price REAL CHECK (Price >= 0), Note TEXT);

INSERT INTO Categories VALUES (1, 'Tools'), (2, 'Garden');
INSERT INTO SubCategories VALUES (1, 1, 'Hammers'), (2, 1, 'Saws'), (3, 2, 'Hoses'), (4, 2, 'Seeds');
INSERT INTO Products VALUES
 (1, 'Claw hammer', '<p>A <b>steel</b> claw hammer.</p>', 1, 1, 'hammer-secret', 1, 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63D0A97E8A15310C2D090080C26301B5C571830000000049454E44AE426082', 'manual.txt', X'48616D6D6572206D616E75616C', NULL, NULL, '2026-01-01', '2026-12-31', 5, 40, 'HAM-001', 'https://example.org/hammer', 3, 4.5, 13.5, NULL, 'Created', 0),
 (2, 'Garden hose', '<p>Twenty metres.</p>', 0, 0, 'hose-secret', 2, 3, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63785AAD8315310C2D0900DD426301E7E2D8B40000000049454E44AE426082', NULL, NULL, NULL, NULL, NULL, NULL, 10, 60, 'HOS-002', 'https://example.org/hose', 12, 19.9, 238.8, NULL, 'Created', 0);
INSERT INTO Reviews VALUES (1, 1, 5, 'Solid and well balanced'), (2, 1, 4, 'Good grip'), (3, 2, 3, 'Kinks a little');
INSERT INTO Orders VALUES (1, 1, 'Ada', 2), (2, 2, 'Grace', 1);
INSERT INTO Comments VALUES (1, 1, NULL, 'Ada', 'Is the handle wooden?'), (2, 1, 1, 'Shop', 'Yes, hickory.');
INSERT INTO Quotes VALUES (1, 'Claw hammer', 4.5, 'First quote');
