-- Sample rows for trying LanvoTo by hand (login 'demo' / '1234'; 'newbie' / '0000' must change it).
INSERT INTO c_damsouser (user, phone, pw, check_pw, cgroup, department, gb) VALUES
    ('demo', '010-0000-0001', '1234', 'FALSE', 'rack', 'logistics', 16),
    ('newbie', '010-0000-0002', '0000', 'TRUE', 'rack', 'logistics', 16);

INSERT INTO 0_app_init (AppName, ServerName, Version, OTAURL, ExtStr) VALUES
    ('LanvoTo', 'db-server', '1.2.0', 'http://www.example.com/LanvoTo/LanvoTo.apk', '');

INSERT INTO c_product (prodcode, barcode, prodname, koreaname, maincategory, speccode, shape, gb) VALUES
    ('P001', '8801000000011', 'Paper Cup 6oz', '종이컵 6온스', 'Cups', 'SP-100', 'BOX', 'YES'),
    ('P002', '8801000000028', 'Plastic Lid 80', '플라스틱 뚜껑 80', 'Lids', 'SP-200', 'PACK', 'YES'),
    ('P003', '8801000000035', 'Straw 21cm', '빨대 21cm', 'Straws', 'SP-300', 'BAG', 'YES');

INSERT INTO vs_wh_q (prodcode, main_q) VALUES ('P001', 500), ('P002', 300), ('P003', 1000);

INSERT INTO r_rackni (location, prodcode, barcode, quantity, worker, sgb, memo) VALUES
    ('A-01-01', 'P001', '8801000000011', 120, 'demo', '구분없음', ''),
    ('A-01-01', 'P002', '8801000000028', 60, 'demo', '코스트코', ''),
    ('A-01-02', 'P003', '8801000000035', 200, 'demo', '구분없음', '');
