#!/usr/bin/env bash
# Stand-in for the vendor's WebDAV file server (see webdav.conf): starts or stops Debian's Apache
# httpd with mod_dav as a plain process on 127.0.0.1.
#   webdav.sh start DIR HTTP_PORT HTTPS_PORT PROXY_PORT   (DIR holds the DAV folders, lock, pid, logs)
#   webdav.sh stop DIR
# The sign-in for the DAV folders and the proxy is WEBDAV_USER / WEBDAV_PASSWORD (default user / pass).
set -e
here=$(cd "$(dirname "$0")" && pwd)
cmd=$1
dir=$(mkdir -p "$2" && cd "$2" && pwd)
if [ "$cmd" = stop ]; then
	[ -f "$dir/httpd.pid" ] && kill "$(cat "$dir/httpd.pid")" 2>/dev/null || true
	exit 0
fi
if [ "$(id -u)" = 0 ]; then user=www-data; group=www-data; else user=$(id -un); group=$(id -gn); fi
mkdir -p "$dir/www/dav" "$dir/secure" "$dir/lock"
htpasswd -bc "$dir/htpasswd" "${WEBDAV_USER:-user}" "${WEBDAV_PASSWORD:-pass}" 2>/dev/null
[ -f "$dir/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=localhost \
	-keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null
chown -R "$user:$group" "$dir/www" "$dir/secure" "$dir/lock"
/usr/sbin/apache2 -f "$here/webdav.conf" -C "Define ROOT $dir" -C "Define HTTP_PORT $3" \
	-C "Define HTTPS_PORT $4" -C "Define PROXY_PORT $5" -C "Define RUN_USER $user" \
	-C "Define RUN_GROUP $group" -k start
for i in $(seq 50); do
	(exec 3<>"/dev/tcp/127.0.0.1/$3") 2>/dev/null && exit 0
	sleep 0.1
done
echo "webdav.sh: the server did not start, see $dir/error.log" >&2
exit 1
