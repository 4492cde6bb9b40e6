-- Ray target (Target=Ray): the hospital's send list. ucInterwork's XmlDocCall adds a row for each XML work
-- item found in StudyFolder (SQL_InsUnique), RaySendList loads the rows not yet sent (SQL_SelSend1),
-- SetSendUID keeps the reading server's request id (SQL_UpdSend), LoadResult writes the opinion
-- (SQL_SelSend3, SQL_UpdResult) and RayCancelList the cancellation (SQL_UpdCancelList).
CREATE TABLE IF NOT EXISTS ray_study (
    study_id         serial PRIMARY KEY,
    xml_file         text NOT NULL,
    study_folder     text NOT NULL,
    file_count       integer,
    clinical_info    text,
    send_date        timestamp,
    request_id       text,
    finding          text,
    conclusion       text,
    recommendation   text,
    approve_time     timestamp,
    approver         text,
    approver_license text,
    cancel_reason    text,
    cancel_time      timestamp
);
