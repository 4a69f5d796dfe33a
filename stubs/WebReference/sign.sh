#!/bin/sh
# Signing step for the sample store (stand-in data, not part of the app): writes a file in the
# signed format that WelriVik.Downloads.SignedDataTransfer reads, an XmlSerializer document
#   <SignedDataTransfer><Data>base64</Data><Signature>base64</Signature></SignedDataTransfer>
# where Signature is RSA PKCS#1 v1.5 over the SHA-256 of Data, made with store/store-key.pem.
# APP_Resource.RSA_PublicKey holds the public half of that key.
#   sign.sh FILE > store/NAME.ddfs     sign a plain drive definition (or firmware) file
#   sign.sh -d store/NAME.ddfs         print the plain file held in a signed one
set -e
key="$(dirname "$0")/store/store-key.pem"
if [ "$1" = "-d" ]; then
    sed -n 's:.*<Data>\(.*\)</Data>.*:\1:p' "$2" | base64 -d
    exit 0
fi
data=$(base64 -w0 "$1")
sig=$(openssl dgst -sha256 -sign "$key" "$1" | base64 -w0)
printf '<?xml version="1.0" encoding="utf-8"?>\n<SignedDataTransfer xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">\n  <Data>%s</Data>\n  <Signature>%s</Signature>\n</SignedDataTransfer>\n' "$data" "$sig"
