-- Seed for the Oracle stand-in's database (a SQLite file): one Oracle-shaped table, with names in
-- upper case, a few rows and one index. Run with: sqlite3 oracle.db < stubs/seed-oracle.sql
CREATE TABLE EMP (
	EMPNO NUMBER(4) NOT NULL,
	ENAME VARCHAR2(10) NOT NULL,
	JOB VARCHAR2(9),
	SAL NUMBER(7,2),
	HIREDATE DATE
);
CREATE INDEX IX_EMP_ENAME ON EMP (ENAME);
INSERT INTO EMP VALUES (7369, 'SMITH', 'CLERK', 800, '1980-12-17 00:00:00');
INSERT INTO EMP VALUES (7499, 'ALLEN', 'SALESMAN', 1600.5, '1981-02-20 10:15:00');
INSERT INTO EMP VALUES (7839, 'KING', NULL, 5000, NULL);
