-- Sample notices: 1 with a check box and its own button labels; 2 without a check box, logging off on reject and
-- shown on password logins only; 3 for segment 2 only, with Accept alone.
INSERT IGNORE INTO tblNotice (nNoticeID, sNoticeTitle, sNoticeText, nActionOnReject, nShowCheckBox, sCheckBoxLabel,
    LoggOffMesssage, nActionBtns, sAcceptBtnLabel, sRejectBtnLabel, nRepeatOn, nSegmentAllowed) VALUES
(1, 'Terms of trading', 'Orders are executed on the exchange during its trading hours. Read these terms before you trade.',
    0, 1, 'I have read the terms of trading', '', 0, 'I Agree', 'I Disagree', 1, NULL),
(2, 'Risk disclosure', 'Trading in securities carries risk. You may lose part or all of your investment.',
    1, 0, '', 'You will be logged off if you reject the risk disclosure. Reject it?', 0, '', '', 2, NULL),
(3, 'Derivatives segment', 'Futures and options trading is subject to margin rules of the exchange.',
    0, 1, 'I understand the margin rules', '', 1, '', '', 1, 2);
