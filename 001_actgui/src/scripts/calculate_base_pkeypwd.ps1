# Prints the base64 signature of a BIOS admin password (nothing else on stdout), for a
# password-protected private key. Same scheme as calculate_base64.ps1:
# Hash: first 64 chars of the password, padded with '\0', SHA-256 over UTF-16LE, upper-case hex.
# Signature: RSA PKCS#1 v1.5 SHA-256 over the UTF-8 bytes of that hex string (openssl dgst).
param(
    [string]$PrivateKeyPassword,
    [string]$PrivateKey,
    [string]$Password = ""
)

$chars = New-Object char[] 64
for ($i = 0; $i -lt $Password.Length -and $i -lt 64; $i++) { $chars[$i] = $Password[$i] }
$sha = [System.Security.Cryptography.SHA256]::Create()
$hash = $sha.ComputeHash([System.Text.Encoding]::Unicode.GetBytes($chars))
$hex = [System.BitConverter]::ToString($hash).Replace("-", "")

$dataFile = Join-Path $env:TEMP ("actgui_" + [guid]::NewGuid().ToString("N") + ".txt")
$sigFile = Join-Path $env:TEMP ("actgui_" + [guid]::NewGuid().ToString("N") + ".sig")
[System.IO.File]::WriteAllBytes($dataFile, [System.Text.Encoding]::UTF8.GetBytes($hex))

# The key password goes through an environment variable so quotes or spaces in it survive.
$env:ACTGUI_KEY_PASSWORD = $PrivateKeyPassword
& "$PSScriptRoot\..\openssl.exe" dgst -sha256 -sign $PrivateKey -passin env:ACTGUI_KEY_PASSWORD -out $sigFile $dataFile | Out-Null
$code = $LASTEXITCODE
Remove-Item Env:\ACTGUI_KEY_PASSWORD -ErrorAction SilentlyContinue
if ($code -eq 0) {
    [Console]::Out.Write([System.Convert]::ToBase64String([System.IO.File]::ReadAllBytes($sigFile)))
}
Remove-Item $dataFile, $sigFile -Force -ErrorAction SilentlyContinue
exit $code
