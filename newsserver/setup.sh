#!/bin/bash
# Sets up a local INN news server with the sample articles (run as root).
set -e
export NNTP_SERVER=${NNTP_SERVER:-127.0.0.1:119} DEBIAN_FRONTEND=noninteractive
news() { su news -s /bin/sh -c "/usr/lib/news/bin/$1"; }
answers() { (exec 3<>"/dev/tcp/${NNTP_SERVER%:*}/${NNTP_SERVER##*:}") 2>/dev/null; }

if ! dpkg -s inn2 2>/dev/null | grep -q 'Status: install ok installed'; then
    apt-get update
    apt-get install -y inn2 || true
    grep -q '^domain:' /etc/news/inn.conf || echo 'domain: localdomain' >> /etc/news/inn.conf
    dpkg --configure -a
fi
if ! answers; then
    # /run/news may be gone after a restart, or hold pid files of an innd that no longer runs
    install -d -o news -g news /run/news
    rm -f /run/news/*.pid /run/news/LOCK.*
    news 'rc.news start'
fi
for i in $(seq 30); do
    answers && break
    [ "$i" = 30 ] && { echo "no NNTP server answers on $NNTP_SERVER after 30 s" >&2; tail /var/log/news/news.crit /var/log/news/news.err >&2; exit 1; }
    sleep 1
done
for g in alt.test alt.binaries.test; do
    grep -q "^$g " /var/lib/news/active || news "ctlinnd newgroup $g y"
done
python3 "$(dirname "$0")/post_samples.py"
echo "news server ready on $NNTP_SERVER"
