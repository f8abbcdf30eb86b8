-- Stands in for two Oracle built-in functions that MariaDB lacks, so the repositories' SQL runs
-- unchanged: TRUNC(date) and TO_DATE(text, format); and for the server side of the maker's audit
-- (ControleAcesso's AUDITORIA): SETAR_PARAMETROS_AUDITORIA. Written in Oracle-mode syntax
-- (sql_mode=ORACLE), where DATE holds a date and a time, like Oracle's. start.sh loads this file.

SET sql_mode = ORACLE;

DELIMITER //

-- TRUNC(date): the date at midnight, as Oracle's TRUNC(date) without a format.
CREATE OR REPLACE FUNCTION TRUNC(data DATE) RETURN DATE DETERMINISTIC
AS
BEGIN
    RETURN DATE(data);
END;
//

-- TO_DATE(text, format): the text read with an Oracle date format, whose elements
-- YYYY, YY, MM, MON, DD, HH24, HH12, HH, MI, SS and AM/PM become those of STR_TO_DATE.
-- A text that does not fit the format gives NULL.
CREATE OR REPLACE FUNCTION TO_DATE(texto VARCHAR2, formato VARCHAR2) RETURN DATE DETERMINISTIC
AS
    f VARCHAR2(200) := UPPER(formato);
BEGIN
    f := REPLACE(f, 'YYYY', '%Y');
    f := REPLACE(f, 'YY', '%y');
    f := REPLACE(f, 'HH24', '%H');
    f := REPLACE(f, 'HH12', '%h');
    f := REPLACE(f, 'HH', '%h');
    f := REPLACE(f, 'MI', '%i');
    f := REPLACE(f, 'MON', '%b');
    f := REPLACE(f, 'MM', '%m');
    f := REPLACE(f, 'DD', '%d');
    f := REPLACE(f, 'SS', '%s');
    f := REPLACE(f, 'AM', '%p');
    f := REPLACE(f, 'PM', '%p');
    RETURN STR_TO_DATE(texto, f);
END;
//

-- SETAR_PARAMETROS_AUDITORIA(v1, ..., v6): puts the audit values of the session in the session
-- variables @AUDITORIA_1 ... @AUDITORIA_6, for triggers to read. Called by
-- ControleAcesso.Classes.Auditoria.AUDITORIA (MySqlConnector cannot set a session variable itself).
CREATE OR REPLACE PROCEDURE SETAR_PARAMETROS_AUDITORIA(v1 VARCHAR2, v2 VARCHAR2, v3 VARCHAR2,
                                                       v4 VARCHAR2, v5 VARCHAR2, v6 VARCHAR2)
AS
BEGIN
    SET @AUDITORIA_1 = v1, @AUDITORIA_2 = v2, @AUDITORIA_3 = v3,
        @AUDITORIA_4 = v4, @AUDITORIA_5 = v5, @AUDITORIA_6 = v6;
END;
//

DELIMITER ;
