-- PACS study list that the request list (ucRequestList) reads through ODBC for the PacsPlus target;
-- the SQL_SelPacsList* settings in SydeVo/Agent_Setting.PacsPlus.ini select from it.
CREATE TABLE IF NOT EXISTS pacs_study (
    studykey        varchar(64) PRIMARY KEY,
    studyinsuid     varchar(64) NOT NULL,
    accessnum       varchar(16) NOT NULL DEFAULT '',
    pid             varchar(64) NOT NULL,
    pkname          varchar(64) NOT NULL DEFAULT '',
    psex            varchar(1)  NOT NULL DEFAULT '',
    pbirthdatetime  varchar(8)  NOT NULL DEFAULT '',
    patage          varchar(4)  NOT NULL DEFAULT '',
    studydate       varchar(8)  NOT NULL,
    studytime       varchar(6)  NOT NULL DEFAULT '',
    studydesc       varchar(64) NOT NULL DEFAULT '',
    modality        varchar(16) NOT NULL DEFAULT '',
    bodypart        varchar(16) NOT NULL DEFAULT '',
    seriescnt       integer     NOT NULL DEFAULT 0,
    imagecnt        integer     NOT NULL DEFAULT 0,
    opinion         text        NOT NULL DEFAULT '',
    examstatus      varchar(16) NOT NULL DEFAULT '',
    reportstatus    varchar(16) NOT NULL DEFAULT '',
    confirmstate    varchar(16) NOT NULL DEFAULT '',
    confirmdatetime varchar(14) NOT NULL DEFAULT '',
    readingdatetime varchar(14) NOT NULL DEFAULT '',
    readingdr       varchar(32) NOT NULL DEFAULT '',
    confirmdr       varchar(32) NOT NULL DEFAULT ''
);

INSERT INTO pacs_study (studykey, studyinsuid, accessnum, pid, pkname, psex, pbirthdatetime, patage, studydate, studytime,
                        studydesc, modality, bodypart, seriescnt, imagecnt, opinion)
VALUES ('S1001', '1.2.410.1001', 'A1001', 'P001', 'Hong^Gildong', 'M', '19700101', '054Y', '20240102', '093000', 'Chest PA', 'CR', 'CHEST', 1, 1, ''),
       ('S1002', '1.2.410.1002', 'A1002', 'P001', 'Hong^Gildong', 'M', '19700101', '053Y', '20230105', '101500', 'Chest PA', 'CR', 'CHEST', 1, 1, 'No active lesion.'),
       ('S1003', '1.2.410.1003', 'A1003', 'P002', 'Kim^Minsu', 'F', '19851212', '038Y', '20240102', '110000', 'Brain CT', 'CT', 'HEAD', 2, 120, '')
ON CONFLICT (studykey) DO NOTHING;
