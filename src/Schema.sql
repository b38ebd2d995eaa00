-- The question bank that the printing module reads. IDs are LiteDB ObjectIds as hex text.
CREATE TABLE Subject (SubjectID TEXT PRIMARY KEY, SubjDescr TEXT);

CREATE TABLE Question (
    QuestionID TEXT PRIMARY KEY, ParentID TEXT, SubjectID TEXT, QuestionNbr TEXT, Question TEXT,
    ChildYN BOOLEAN DEFAULT 0, ChildOrderNo INTEGER, ChildSwapYN BOOLEAN DEFAULT 0, NoOfChildren INTEGER DEFAULT 0,
    SkipAnswersYN BOOLEAN DEFAULT 0, NoOfAnswers INTEGER DEFAULT 0, MaxAnswerLen INTEGER DEFAULT 0, TheAnswer INTEGER DEFAULT 0,
    Answer1 TEXT, Answer2 TEXT, Answer3 TEXT, Answer4 TEXT, Answer5 TEXT,
    Answer1SwapYN BOOLEAN DEFAULT 0, Answer2SwapYN BOOLEAN DEFAULT 0, Answer3SwapYN BOOLEAN DEFAULT 0,
    Answer4SwapYN BOOLEAN DEFAULT 0, Answer5SwapYN BOOLEAN DEFAULT 0,
    f_phanban INTEGER, AuthorName TEXT, InputDate DATETIME, ApprovedBy TEXT, ApprovedDate DATETIME, LockedDate DATETIME,
    LUpdateName TEXT, LUpdateDate DATETIME, ActiveSetBy TEXT, ActiveSetDate DATETIME,
    DiffLvlSubjective REAL, DistincLvlSubjective REAL, DiffLvlAvgStat REAL, DistincLvlAvgStat REAL, TotalStatSample INTEGER);

-- A paper's questions in order, with the printed order of their answers.
CREATE TABLE PaperContent (
    PaperID TEXT, QuestionID TEXT, OrderNo INTEGER,
    a1 INTEGER, a2 INTEGER, a3 INTEGER, a4 INTEGER, a5 INTEGER,
    PRIMARY KEY (PaperID, QuestionID));

CREATE TABLE SamplePaperGroup (PaperID TEXT, GroupNo TEXT, Content BLOB, PRIMARY KEY (PaperID, GroupNo));

CREATE VIEW vQuestionInfo AS
    SELECT Question.*, Subject.SubjDescr FROM Question LEFT JOIN Subject ON Subject.SubjectID = Question.SubjectID;

CREATE VIEW vPrintPaperContent AS
    SELECT PaperContent.PaperID, PaperContent.OrderNo, PaperContent.a1, PaperContent.a2, PaperContent.a3,
        PaperContent.a4, PaperContent.a5, Question.*
    FROM PaperContent JOIN Question ON Question.QuestionID = PaperContent.QuestionID;
