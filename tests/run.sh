#!/usr/bin/env bash
# Starts the site as start.sh does, puts rows of its own into the stand-in database and GETs the page over HTTP.
site=$(cd "$(dirname "$0")/.." && pwd)
"$site/start.sh" > /tmp/vwap-start.log 2>&1 &
server=$!
trap 'kill $server; wait' EXIT
page=http://127.0.0.1:8080/FrontEnd/FetchVWAPData.aspx
for i in $(seq 120); do curl -sf "$page?param=1" > /dev/null && break; sleep 1; done
mariadb --no-defaults --socket="$site/db/mysqld.sock" vwap <<'SQL'
DELETE FROM VWAPData WHERE nMarketSegmentId IN (901, 902);
INSERT INTO VWAPData VALUES (901, 7, 100, 10.50, 1), (901, 7, 200, 11.25, 2), (901, 7, 300, 12.00, 3),
    (901, 7, 400, 13.75, 4), (901, 8, 300, 50.00, 9), (902, 7, 300, 70.00, 8);
SQL
passed=0 failed=0
check() { # name, expected, actual
    if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL $1: expected '$2', got '$3'"; fi
}
check "matching rows, text/plain" "300~12.00~3~|400~13.75~4~ text/plain" \
    "$(curl -s -w ' %{content_type}' "$page?nMarketSegmentId=901&nToken=7&nDBPosition=1&nTimeInSec=150")"
check "colsep and rowsep" "300,12.00,3,;400,13.75,4," \
    "$(curl -s "$page?nMarketSegmentId=901&nToken=7&nDBPosition=0&nTimeInSec=250&colsep=,&rowsep=;")"
check "token with no rows" "" "$(curl -s "$page?nMarketSegmentId=901&nToken=9&nDBPosition=0&nTimeInSec=0")"
logged=$(grep -cs "Page_Load System.FormatException" "$site/App_Data/FE.log")
check "empty nToken" "" "$(curl -s "$page?nMarketSegmentId=901&nToken=&nDBPosition=0&nTimeInSec=0")"
check "empty nToken logged" "$((logged + 1))" "$(grep -cs "Page_Load System.FormatException" "$site/App_Data/FE.log")"
check "param field" "" "$(curl -s "$page?nMarketSegmentId=901&nToken=7&nDBPosition=0&nTimeInSec=0&param=1")"
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
