-- Schema of the seed database gafpt.sqlite that SQLiteInitializeDatabase copies into place: the
-- tables and columns as GafPtContext (src/Model) maps them by EF6 convention. EF6 with SQLite does
-- not create a schema. gafpt.sqlite is made from this file with:  sqlite3 gafpt.sqlite < gafpt.sql
CREATE TABLE "Lots" (
  "Id" integer NOT NULL PRIMARY KEY
);
CREATE TABLE "GafPts" (
  "Id" integer NOT NULL,
  "LotId" integer NOT NULL,
  "Expiration" datetime NOT NULL,
  PRIMARY KEY ("Id", "LotId"),
  FOREIGN KEY ("LotId") REFERENCES "Lots" ("Id") ON DELETE CASCADE
);
CREATE INDEX "IX_GafPts_LotId" ON "GafPts" ("LotId");
CREATE TABLE "Calibrations" (
  "Id" integer NOT NULL PRIMARY KEY AUTOINCREMENT,
  "LotId" integer NOT NULL,
  "Name" nvarchar NOT NULL,
  "Active" bit NOT NULL,
  "TimeSinceExposure" nvarchar NOT NULL,
  "HighDose" bit NOT NULL,
  "Filename" nvarchar NOT NULL,
  "Sequence" integer NOT NULL,
  "Created" datetime NOT NULL,
  FOREIGN KEY ("LotId") REFERENCES "Lots" ("Id") ON DELETE CASCADE
);
CREATE INDEX "IX_Calibrations_LotId" ON "Calibrations" ("LotId");
