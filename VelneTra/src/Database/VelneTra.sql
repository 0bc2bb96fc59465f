-- Local database of VelneTra: created by the program when the file that the connection string
-- LocalDbConnection names is missing. Statements are separated by GO lines.
CREATE TABLE Ver (Version NVARCHAR(20) NOT NULL)
GO
INSERT INTO Ver (Version) VALUES ('1.0')
GO
CREATE TABLE SynchronizationHistory (
    SynchronizationHistoryId INT IDENTITY(1,1) PRIMARY KEY,
    StartDate DATETIME, EndDate DATETIME, Result NTEXT, ErrorMessage NTEXT)
GO
CREATE TABLE Location (
    LocationId INT PRIMARY KEY, Name NVARCHAR(255), Status NVARCHAR(50), ParentId INT,
    Inserted DATETIME, Changed DATETIME, Deleted DATETIME)
GO
CREATE TABLE Calendar (
    CalendarId INT PRIMARY KEY, Name NVARCHAR(255), Contact NVARCHAR(255), ContactMail NVARCHAR(255),
    CalendarDays INT, DateFrom DATETIME, DateTo DATETIME, DeadLine DATETIME, Text NTEXT, LocationId INT,
    EnableQrCodeReader BIT, MoreAgeCategoriesEnabled BIT, NumberOfMats INT,
    Inserted DATETIME, Changed DATETIME, Deleted DATETIME)
GO
CREATE TABLE Category (
    CategoryId INT PRIMARY KEY, Name NVARCHAR(255), Description NVARCHAR(255), AgeFrom INT, AgeTo INT,
    Gender NCHAR(1), Persist BIT, Inserted DATETIME, Changed DATETIME, Deleted DATETIME)
GO
CREATE TABLE WeightCategory (
    WeightCategoryId INT PRIMARY KEY, Name NVARCHAR(255), Description NVARCHAR(255), WeightFrom INT, WeightTo INT,
    Persist BIT, CalendarId INT, Inserted DATETIME, Changed DATETIME, Deleted DATETIME)
GO
CREATE TABLE CalendarCategory (
    Id INT PRIMARY KEY, CalendarId INT, CategoryId INT)
GO
CREATE TABLE CategoryWeightCategory (
    CateboryWeightCategoryId INT PRIMARY KEY, CategoryId INT, WeightCategoryId INT,
    Inserted DATETIME, Deleted DATETIME)
GO
CREATE TABLE CategoryCodes (CalendarId INT, CategoryId INT, CategoryCode NVARCHAR(50))
GO
CREATE TABLE EventSystem (EventSystemId INT PRIMARY KEY, Name NVARCHAR(255))
GO
CREATE TABLE Club (
    ClubId INT PRIMARY KEY, Name NVARCHAR(255), LocationId INT, ContactPersonId INT, ParentOrganisationId INT,
    Street NVARCHAR(255), Number NVARCHAR(50), City NVARCHAR(255), ZipCode NVARCHAR(20), CityArea NVARCHAR(255),
    Description NTEXT, Www NVARCHAR(255), UnionId NVARCHAR(50), Phone NVARCHAR(50), PhoneMobil NVARCHAR(50),
    Mail NVARCHAR(255), Ico NVARCHAR(20), Dic NVARCHAR(20), AccountNumber NVARCHAR(50), Status NVARCHAR(50),
    Logo NTEXT, Inserted DATETIME)
GO
CREATE TABLE [User] (
    UserId INT PRIMARY KEY, FirstName NVARCHAR(255), LastName NVARCHAR(255), BornDate DATETIME,
    Gender NCHAR(1), ClubId INT, Active BIT, BornIdentificationNumber NVARCHAR(20), City NVARCHAR(255),
    Street NVARCHAR(255), Inserted DATETIME)
GO
CREATE TABLE RegisteredUsers (
    RegisteredUsersId INT IDENTITY(1,1) PRIMARY KEY,
    EventId INT NOT NULL, UserId INT NOT NULL, FirstName NVARCHAR(255), LastName NVARCHAR(255),
    DateOfBirth DATETIME, ClubId INT, Club NVARCHAR(255),
    EventAgeCategoryId INT NOT NULL, EventAgeCategory NVARCHAR(255),
    EventWeightCategoryId INT NOT NULL, EventWeightCategory NVARCHAR(255),
    Gender NCHAR(1), SortitionNumber INT NOT NULL DEFAULT 0, CalcSortitionNumber INT NOT NULL DEFAULT 0,
    [Order] INT, Weight FLOAT NOT NULL DEFAULT 0)
GO
CREATE UNIQUE INDEX UX_RegisteredUsers ON RegisteredUsers (EventId, UserId, EventAgeCategoryId, EventWeightCategoryId)
GO
CREATE TABLE Diploma (DiplomaId INT PRIMARY KEY, Content IMAGE)
GO
CREATE TABLE CalendarDiploma (
    CalendarDiplomaId INT IDENTITY(1,1) PRIMARY KEY, CalendarId INT, DiplomaId INT, OrderFrom INT, OrderTo INT, Text NTEXT)
GO
CREATE TABLE Setting (Id INT IDENTITY(1,1) PRIMARY KEY, EventId INT, Code NVARCHAR(50), Value NTEXT)
GO
CREATE TABLE Configuration ([key] NVARCHAR(100) PRIMARY KEY, [value] NTEXT)
GO
CREATE TABLE Sortition (
    SortitionId INT IDENTITY(1,1) PRIMARY KEY,
    EventId INT, AgeCategoryId INT, WeightCategoryId INT, [Type] NCHAR(5), Name NVARCHAR(255),
    CorrectionSortitionId INT, PlayingSystemId INT, ParentId INT, ParentSequence INT, Content NTEXT,
    Closed DATETIME, Inserted DATETIME, Changed DATETIME, Deleted DATETIME)
GO
CREATE TABLE SortitionRound (
    SortitionRoundId INT IDENTITY(1,1) PRIMARY KEY, SortitionId INT, Sequence INT,
    Inserted DATETIME, Changed DATETIME, Deleted DATETIME)
GO
CREATE TABLE SortitionFight (
    SortitionFightId INT PRIMARY KEY, SortitionRoundId INT, SortitionId INT, Racer1Id INT, Racer2Id INT,
    Sequence INT, WinnerId INT, LoserId INT, WinnerPoints NUMERIC(18,2), LoserPoints NUMERIC(18,2), ResultType INT,
    NextFightId INT, PreviousFight1Id INT, PreviousFight2Id INT,
    Inserted DATETIME, Changed DATETIME, Deleted DATETIME)
GO
CREATE TABLE SortitionDropLabel (
    SortitionDropLabelId INT IDENTITY(1,1) PRIMARY KEY, SortitionId INT, DropLabelId INT, UserId INT)
GO
CREATE TABLE SortitionResult (
    SortitionResultId INT IDENTITY(1,1) PRIMARY KEY, EventId INT, SortitionId INT, RacerId INT, ResOrder INT,
    Wins INT, Loses INT, Points INT, Matches INT, ManualWeight REAL, NeedsManualCorrection BIT, Inserted DATETIME)
GO
CREATE TABLE SortitionConfiguration (
    SortitionConfigurationId INT PRIMARY KEY, Name NVARCHAR(255), MinRacers INT, MaxRacers INT,
    Description NVARCHAR(255), SortitionType NCHAR(1))
GO
INSERT INTO SortitionConfiguration VALUES (1, 'Match', 2, 2, 'Two racers, best of three', 'M')
GO
INSERT INTO SortitionConfiguration VALUES (2, 'Round robin', 3, 6, 'Everybody against everybody', 'R')
GO
INSERT INTO SortitionConfiguration VALUES (3, 'Single elimination', 4, 64, 'Bracket for 4 to 64 racers', 'S')
GO
INSERT INTO SortitionConfiguration VALUES (4, 'Combined', 6, 32, 'Round robin groups, then a bracket', 'C')
GO
CREATE TABLE CombinedSortitionSystem (
    CombinedSortitionSystemId INT PRIMARY KEY, Racers INT, Description NVARCHAR(255),
    UseCorrectionSortition BIT, QualificationSystem NVARCHAR(500), SortitionSystem NVARCHAR(255))
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (6, 6, '2 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{B:1-2:1};{A:2-2:2}', 'A/3, B/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (7, 7, '2 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{B:1-2:1};{A:2-2:2}', 'A/4, B/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (8, 8, '2 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{B:1-2:1};{A:2-2:2}', 'A/4, B/4')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (9, 9, '2 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{B:2-2:1};{A:3-2:2};{B:1-3:1};{A:4-3:2};{A:2-4:1};{B:3-4:2}', 'A/5, B/4')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (10, 10, '2 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{B:2-2:1};{A:3-2:2};{B:1-3:1};{A:4-3:2};{A:2-4:1};{B:3-4:2}', 'A/5, B/5')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (11, 11, '2 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{B:2-2:1};{A:3-2:2};{B:1-3:1};{A:4-3:2};{A:2-4:1};{B:3-4:2}', 'A/6, B/5')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (12, 12, '2 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{B:2-2:1};{A:3-2:2};{B:1-3:1};{A:4-3:2};{A:2-4:1};{B:3-4:2}', 'A/6, B/6')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (13, 13, '4 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{B:1-3:1};{A:2-3:2};{D:1-4:1};{C:2-4:2}', 'A/4, B/3, C/3, D/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (14, 14, '4 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{B:1-3:1};{A:2-3:2};{D:1-4:1};{C:2-4:2}', 'A/4, B/4, C/3, D/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (15, 15, '4 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{B:1-3:1};{A:2-3:2};{D:1-4:1};{C:2-4:2}', 'A/4, B/4, C/4, D/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (16, 16, '4 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{B:1-3:1};{A:2-3:2};{D:1-4:1};{C:2-4:2}', 'A/4, B/4, C/4, D/4')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (17, 17, '4 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{C:1-2:1};{D:4-2:2};{B:2-3:1};{A:3-3:2};{D:2-4:1};{C:3-4:2};{B:1-5:1};{A:4-5:2};{D:1-6:1};{C:4-6:2};{A:2-7:1};{B:3-7:2};{C:2-8:1};{D:3-8:2}', 'A/5, B/4, C/4, D/4')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (18, 18, '4 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{C:1-2:1};{D:4-2:2};{B:2-3:1};{A:3-3:2};{D:2-4:1};{C:3-4:2};{B:1-5:1};{A:4-5:2};{D:1-6:1};{C:4-6:2};{A:2-7:1};{B:3-7:2};{C:2-8:1};{D:3-8:2}', 'A/5, B/5, C/4, D/4')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (19, 19, '4 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{C:1-2:1};{D:4-2:2};{B:2-3:1};{A:3-3:2};{D:2-4:1};{C:3-4:2};{B:1-5:1};{A:4-5:2};{D:1-6:1};{C:4-6:2};{A:2-7:1};{B:3-7:2};{C:2-8:1};{D:3-8:2}', 'A/5, B/5, C/5, D/4')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (20, 20, '4 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{C:1-2:1};{D:4-2:2};{B:2-3:1};{A:3-3:2};{D:2-4:1};{C:3-4:2};{B:1-5:1};{A:4-5:2};{D:1-6:1};{C:4-6:2};{A:2-7:1};{B:3-7:2};{C:2-8:1};{D:3-8:2}', 'A/5, B/5, C/5, D/5')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (21, 21, '4 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{C:1-2:1};{D:4-2:2};{B:2-3:1};{A:3-3:2};{D:2-4:1};{C:3-4:2};{B:1-5:1};{A:4-5:2};{D:1-6:1};{C:4-6:2};{A:2-7:1};{B:3-7:2};{C:2-8:1};{D:3-8:2}', 'A/6, B/5, C/5, D/5')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (22, 22, '4 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{C:1-2:1};{D:4-2:2};{B:2-3:1};{A:3-3:2};{D:2-4:1};{C:3-4:2};{B:1-5:1};{A:4-5:2};{D:1-6:1};{C:4-6:2};{A:2-7:1};{B:3-7:2};{C:2-8:1};{D:3-8:2}', 'A/6, B/6, C/5, D/5')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (23, 23, '4 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{C:1-2:1};{D:4-2:2};{B:2-3:1};{A:3-3:2};{D:2-4:1};{C:3-4:2};{B:1-5:1};{A:4-5:2};{D:1-6:1};{C:4-6:2};{A:2-7:1};{B:3-7:2};{C:2-8:1};{D:3-8:2}', 'A/6, B/6, C/6, D/5')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (24, 24, '4 groups, 4 qualify from each', 0, '{A:1-1:1};{B:4-1:2};{C:1-2:1};{D:4-2:2};{B:2-3:1};{A:3-3:2};{D:2-4:1};{C:3-4:2};{B:1-5:1};{A:4-5:2};{D:1-6:1};{C:4-6:2};{A:2-7:1};{B:3-7:2};{C:2-8:1};{D:3-8:2}', 'A/6, B/6, C/6, D/6')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (25, 25, '8 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{E:1-3:1};{F:2-3:2};{G:1-4:1};{H:2-4:2};{B:1-5:1};{A:2-5:2};{D:1-6:1};{C:2-6:2};{F:1-7:1};{E:2-7:2};{H:1-8:1};{G:2-8:2}', 'A/4, B/3, C/3, D/3, E/3, F/3, G/3, H/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (26, 26, '8 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{E:1-3:1};{F:2-3:2};{G:1-4:1};{H:2-4:2};{B:1-5:1};{A:2-5:2};{D:1-6:1};{C:2-6:2};{F:1-7:1};{E:2-7:2};{H:1-8:1};{G:2-8:2}', 'A/4, B/4, C/3, D/3, E/3, F/3, G/3, H/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (27, 27, '8 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{E:1-3:1};{F:2-3:2};{G:1-4:1};{H:2-4:2};{B:1-5:1};{A:2-5:2};{D:1-6:1};{C:2-6:2};{F:1-7:1};{E:2-7:2};{H:1-8:1};{G:2-8:2}', 'A/4, B/4, C/4, D/3, E/3, F/3, G/3, H/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (28, 28, '8 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{E:1-3:1};{F:2-3:2};{G:1-4:1};{H:2-4:2};{B:1-5:1};{A:2-5:2};{D:1-6:1};{C:2-6:2};{F:1-7:1};{E:2-7:2};{H:1-8:1};{G:2-8:2}', 'A/4, B/4, C/4, D/4, E/3, F/3, G/3, H/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (29, 29, '8 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{E:1-3:1};{F:2-3:2};{G:1-4:1};{H:2-4:2};{B:1-5:1};{A:2-5:2};{D:1-6:1};{C:2-6:2};{F:1-7:1};{E:2-7:2};{H:1-8:1};{G:2-8:2}', 'A/4, B/4, C/4, D/4, E/4, F/3, G/3, H/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (30, 30, '8 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{E:1-3:1};{F:2-3:2};{G:1-4:1};{H:2-4:2};{B:1-5:1};{A:2-5:2};{D:1-6:1};{C:2-6:2};{F:1-7:1};{E:2-7:2};{H:1-8:1};{G:2-8:2}', 'A/4, B/4, C/4, D/4, E/4, F/4, G/3, H/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (31, 31, '8 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{E:1-3:1};{F:2-3:2};{G:1-4:1};{H:2-4:2};{B:1-5:1};{A:2-5:2};{D:1-6:1};{C:2-6:2};{F:1-7:1};{E:2-7:2};{H:1-8:1};{G:2-8:2}', 'A/4, B/4, C/4, D/4, E/4, F/4, G/4, H/3')
GO
INSERT INTO CombinedSortitionSystem (CombinedSortitionSystemId, Racers, Description, UseCorrectionSortition, QualificationSystem, SortitionSystem) VALUES (32, 32, '8 groups, 2 qualify from each', 0, '{A:1-1:1};{B:2-1:2};{C:1-2:1};{D:2-2:2};{E:1-3:1};{F:2-3:2};{G:1-4:1};{H:2-4:2};{B:1-5:1};{A:2-5:2};{D:1-6:1};{C:2-6:2};{F:1-7:1};{E:2-7:2};{H:1-8:1};{G:2-8:2}', 'A/4, B/4, C/4, D/4, E/4, F/4, G/4, H/4')
GO
