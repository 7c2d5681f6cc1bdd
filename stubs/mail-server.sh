#!/usr/bin/env bash
# Starts the mail server for "Şifremi Unuttum": Debian's python3-aiosmtpd on 127.0.0.1:PORT with
# STARTTLS on a self-signed certificate for localhost and 127.0.0.1 (made in DIR on first use,
# DIR/cert.pem), keeping each message it gets as a file in DIR/box/new.
# Usage: bash stubs/mail-server.sh [PORT] [DIR]   (8025 and /tmp/brinetix-mail unless given)
port=${1:-8025}
dir=${2:-/tmp/brinetix-mail}
mkdir -p "$dir"
[ -f "$dir/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj /CN=localhost \
  -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null
exec /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$port" --tlscert "$dir/cert.pem" --tlskey "$dir/key.pem" \
  -c aiosmtpd.handlers.Mailbox "$dir/box"
