-- LanvoTo's tables and its login procedure, in their plainest form, as the app's SQL uses them.

CREATE TABLE c_damsouser (
    user       VARCHAR(50) NOT NULL PRIMARY KEY,
    phone      VARCHAR(50),
    pw         VARCHAR(50) NOT NULL,
    check_pw   VARCHAR(10) NOT NULL DEFAULT 'FALSE',
    cgroup     VARCHAR(50),
    department VARCHAR(50),
    gb         INT NOT NULL DEFAULT 0
);

CREATE TABLE c_damsouser_log (
    user          VARCHAR(50),
    program       VARCHAR(100),
    department    VARCHAR(50),
    action        VARCHAR(255),
    detail_action TEXT,
    wdate         DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE 0_app_init (
    AppName    VARCHAR(50) NOT NULL PRIMARY KEY,
    ServerName VARCHAR(50),
    Version    VARCHAR(20),
    OTAURL     VARCHAR(255),
    ExtStr     VARCHAR(255)
);

CREATE TABLE c_product (
    prodcode     VARCHAR(50) NOT NULL PRIMARY KEY,
    barcode      VARCHAR(50),
    prodname     VARCHAR(255),
    koreaname    VARCHAR(255),
    maincategory VARCHAR(100),
    speccode     VARCHAR(100),
    shape        VARCHAR(50),
    gb           VARCHAR(10) NOT NULL DEFAULT 'YES'
);

CREATE TABLE r_rackni (
    location VARCHAR(50) NOT NULL,
    prodcode VARCHAR(50) NOT NULL,
    barcode  VARCHAR(50),
    quantity INT NOT NULL,
    worker   VARCHAR(50),
    sgb      VARCHAR(50),
    memo     VARCHAR(255),
    wdate    DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Head-office stock per product.
CREATE TABLE vs_wh_q (
    prodcode VARCHAR(50) NOT NULL PRIMARY KEY,
    main_q   INT NOT NULL
);

DELIMITER //
-- 'Login': the user's row when id and pw match. 'ChangePW': stores the new pw and clears check_pw.
CREATE PROCEDURE App_Login(IN p_gb VARCHAR(20), IN p_id VARCHAR(50), IN p_pw VARCHAR(50), IN p_npw VARCHAR(50), IN p_ext VARCHAR(255))
BEGIN
    IF p_gb = 'Login' THEN
        SELECT user, phone, pw, check_pw, cgroup, department, gb FROM c_damsouser WHERE user = p_id AND pw = p_pw;
    ELSEIF p_gb = 'ChangePW' THEN
        UPDATE c_damsouser SET pw = p_npw, check_pw = 'FALSE' WHERE user = p_id AND pw = p_pw;
    END IF;
END //
DELIMITER ;
