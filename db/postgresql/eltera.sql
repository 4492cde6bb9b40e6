-- ELTERA target (Target=ELTERA, also written KAHP): the hospital's exams that LoadResult writes an approved opinion
-- to through the Oracle stand-in, found by the accession number kept in the wait list. The SQL_* settings of
-- SydeVo/Agent_Setting.ELTERA.ini: SQL_SelPacsList1 the exam's date and person (JDATE, JUMIN), SQL_SelPacsList2
-- their exams (CORPCODE, SEQNO), SQL_SelPacsList3 and SQL_DelPacsList1 an earlier result, SQL_InsPacsList1 one
-- result line. The sample exam is the study that README's archive holds (accession ACC1).
CREATE TABLE IF NOT EXISTS eltera_exam (
    accessno varchar(16) PRIMARY KEY,
    jdate    date        NOT NULL,
    jumin    varchar(14) NOT NULL,
    corpcode varchar(8)  NOT NULL,
    seqno    varchar(8)  NOT NULL
);

CREATE TABLE IF NOT EXISTS eltera_result (
    jdate    date       NOT NULL,
    seqno    varchar(8) NOT NULL,
    corpcode varchar(8) NOT NULL,
    lineno   varchar(2) NOT NULL,
    line     text       NOT NULL,
    PRIMARY KEY (jdate, corpcode, seqno, lineno)
);

INSERT INTO eltera_exam (accessno, jdate, jumin, corpcode, seqno)
VALUES ('ACC1', '2024-01-02', '700101-1000001', 'C01', '1')
ON CONFLICT (accessno) DO NOTHING;
