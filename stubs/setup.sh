#!/bin/bash
# Sets this machine up in place of a panel server: MariaDB with the panel database psa and the user
# that src/App.config names, the tables of src/psa.sql, and PRODUCT_ROOT_D in the panel's registry
# key, pointing at this folder, where the stand-ins of the panel's utilities are.
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb <<SQL
CREATE DATABASE IF NOT EXISTS psa;
CREATE USER IF NOT EXISTS 'zalnotor'@'localhost' IDENTIFIED BY 'zalnotor';
GRANT ALL ON psa.* TO 'zalnotor'@'localhost';
SQL
mariadb psa < "$stubs/../src/psa.sql"
csharp -e "using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\\Zalnotor\")) key.SetValue(\"PRODUCT_ROOT_D\", \"$stubs\");"
