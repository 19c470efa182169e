-- Stand-in for the SQL Server database that the page reads: the plain schema it needs, for MariaDB.
CREATE TABLE IF NOT EXISTS VWAPData (
    nMarketSegmentId INT NOT NULL,
    nToken INT NOT NULL,
    nLastUpdateTime INT NOT NULL,
    nAvgTradedPrice DECIMAL(18, 2) NOT NULL,
    nTotalQuantityTraded BIGINT NOT NULL
);

CREATE OR REPLACE PROCEDURE stp_FetchDataForVWAP(nMarketSegmentId INT, nToken INT, nDBPosition INT, nTimeInSec INT)
    SELECT v.nLastUpdateTime, v.nAvgTradedPrice, v.nTotalQuantityTraded
    FROM VWAPData v
    WHERE v.nMarketSegmentId = nMarketSegmentId AND v.nToken = nToken AND v.nLastUpdateTime >= nTimeInSec
    ORDER BY v.nLastUpdateTime
    LIMIT nDBPosition, 18446744073709551615;
