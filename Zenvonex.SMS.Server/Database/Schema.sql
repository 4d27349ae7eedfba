CREATE TABLE SMSSent (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SMSText nvarchar(4000) NOT NULL,
    MobileNumber nvarchar(30) NOT NULL,
    RequestDateTime datetime NULL,
    Status int NOT NULL DEFAULT 0,
    ReplyFor bigint NULL,
    SimNumber nvarchar(30) NULL,
    NoOfTry int NOT NULL DEFAULT 0,
    MessageReference int NULL,
    DeliveryDateTime datetime NULL
);
CREATE TABLE SMSRecieved (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SMSIndex int NULL,
    RecievedDate datetime NULL,
    SMSText nvarchar(4000) NULL,
    FromMobileNumber nvarchar(30) NULL,
    Status int NOT NULL DEFAULT 0,
    SimNumber nvarchar(30) NULL,
    PartNo int NULL,
    PartMsgReference int NULL,
    TotalPart int NULL,
    SystemDate datetime NULL
);
