-- The notices shown to trading users, each user's answers to them, and the procedures that the page calls.

CREATE TABLE IF NOT EXISTS tblNotice (
    nNoticeID INT NOT NULL PRIMARY KEY,
    sNoticeTitle VARCHAR(200) NOT NULL,
    sNoticeText TEXT NOT NULL,
    nActionOnReject TINYINT NOT NULL DEFAULT 0,       -- 1: rejecting it logs the user off, after LoggOffMesssage
    nShowCheckBox TINYINT NOT NULL DEFAULT 1,         -- 0: no check box to tick before accepting
    sCheckBoxLabel VARCHAR(500) NOT NULL DEFAULT '',
    LoggOffMesssage VARCHAR(500) NOT NULL DEFAULT '',
    nActionBtns TINYINT NOT NULL DEFAULT 0,           -- 1: Accept only, no Reject
    sAcceptBtnLabel VARCHAR(50) NOT NULL DEFAULT '',  -- empty: Accept
    sRejectBtnLabel VARCHAR(50) NOT NULL DEFAULT '',  -- empty: Reject
    nRepeatOn TINYINT NOT NULL DEFAULT 1,             -- 2: shown on password logins only
    nSegmentAllowed INT NULL                          -- bit mask of the segments it is shown to; NULL: all
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS tblNoticeStatus (
    nNoticeStatusID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    sUserID VARCHAR(50) NOT NULL,
    sGroupID VARCHAR(50) NOT NULL,
    nNoticeID INT NOT NULL,
    sClientIP VARCHAR(64) NOT NULL,
    sRemarks VARCHAR(500) NOT NULL,
    nStatus TINYINT NOT NULL,                         -- 1 accepted, 0 rejected
    nProductID INT NOT NULL,                          -- Constants.AddendumNoticeProducts
    dtStatusTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY (sUserID, sGroupID, nNoticeID),
    FOREIGN KEY (nNoticeID) REFERENCES tblNotice (nNoticeID)
) DEFAULT CHARSET = utf8mb4;

DELIMITER //

-- Records an answer (p_Mode 'A': add, the one mode the page sends). Returns no row when it is recorded, else the SQLSTATE.
CREATE OR REPLACE PROCEDURE stp_NoticeStatus(p_Mode CHAR(1), p_UserID VARCHAR(50), p_GroupID VARCHAR(50), p_NoticeID INT,
    p_ClientIP VARCHAR(64), p_Remarks VARCHAR(500), p_Status TINYINT, p_ProductID INT)
BEGIN
    DECLARE v_State CHAR(5);
    DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN
        GET DIAGNOSTICS CONDITION 1 v_State = RETURNED_SQLSTATE;
        SELECT v_State AS ErrCode;
    END;
    INSERT INTO tblNoticeStatus (sUserID, sGroupID, nNoticeID, sClientIP, sRemarks, nStatus, nProductID)
    VALUES (p_UserID, p_GroupID, p_NoticeID, p_ClientIP, p_Remarks, p_Status, p_ProductID);
END //

-- The notices a user has not accepted, within the segments of p_SegmentAllowed (-1: all); none for no user. Every column as text.
CREATE OR REPLACE PROCEDURE stp_GetPendingNotices(p_UserID VARCHAR(50), p_GroupID VARCHAR(50), p_SegmentAllowed INT)
BEGIN
    SELECT CAST(n.nNoticeID AS CHAR) AS nNoticeID, n.sNoticeTitle, n.sNoticeText,
        CAST(n.nActionOnReject AS CHAR) AS nActionOnReject, CAST(n.nShowCheckBox AS CHAR) AS nShowCheckBox,
        n.sCheckBoxLabel, n.LoggOffMesssage, CAST(n.nActionBtns AS CHAR) AS nActionBtns, n.sAcceptBtnLabel, n.sRejectBtnLabel,
        CAST(n.nRepeatOn AS CHAR) AS nRepeatOn, CAST(n.nSegmentAllowed AS CHAR) AS nSegmentAllowed
    FROM tblNotice n
    WHERE p_UserID <> ''
        AND (p_SegmentAllowed = -1 OR n.nSegmentAllowed IS NULL OR (n.nSegmentAllowed & p_SegmentAllowed) <> 0)
        AND NOT EXISTS (SELECT 1 FROM tblNoticeStatus s WHERE s.sUserID = p_UserID AND s.sGroupID = p_GroupID
            AND s.nNoticeID = n.nNoticeID AND s.nStatus = 1)
    ORDER BY n.nNoticeID;
END //

DELIMITER ;
