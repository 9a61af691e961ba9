-- Базы данных программы Manager (MariaDB / MySQL)

CREATE DATABASE IF NOT EXISTS QuaratraServer CHARACTER SET utf8mb4;
USE QuaratraServer;

CREATE TABLE IF NOT EXISTS `user` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `username` VARCHAR(255) NOT NULL,
  `role` INT NOT NULL DEFAULT 0,
  `company_id` INT NOT NULL DEFAULT 0,
  `password` VARCHAR(255),
  `created_at` INT NOT NULL DEFAULT 0,
  `updated_at` INT NOT NULL DEFAULT 0,
  `full_name` VARCHAR(255),
  `email` VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS `company` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `name` VARCHAR(255) NOT NULL,
  `legal_address` VARCHAR(512),
  `inn` VARCHAR(12),
  `ogrn` VARCHAR(15),
  `bik` VARCHAR(9),
  `bank_name` VARCHAR(255),
  `bank_account` VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS `places` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `name` VARCHAR(255),
  `address` VARCHAR(512),
  `nearest_town` VARCHAR(255),
  `region` VARCHAR(255),
  `latitude` DECIMAL(10,7) NOT NULL DEFAULT 0,
  `longitude` DECIMAL(10,7) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `cultures` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `name` VARCHAR(255) NOT NULL
);

CREATE TABLE IF NOT EXISTS `request_shipping` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `place_load` INT NOT NULL DEFAULT 0,
  `place_unload` INT NOT NULL DEFAULT 0,
  `distance` INT NOT NULL DEFAULT 0,
  `price_service` FLOAT NOT NULL DEFAULT 0,
  `price_driver` FLOAT NOT NULL DEFAULT 0,
  `date_start` DATETIME,
  `date_end` DATETIME,
  `created_at` DATETIME,
  `stevedore_id` INT NOT NULL DEFAULT 0,
  `status` INT NOT NULL DEFAULT 0,
  `weight` INT NOT NULL DEFAULT 0,
  `speed_load` INT NOT NULL DEFAULT 0,
  `description` TEXT,
  `is_favorite` TINYINT(1) NOT NULL DEFAULT 0,
  `organization_id_load` INT NOT NULL DEFAULT 0,
  `organization_id_unload` INT NOT NULL DEFAULT 0,
  `culture_id` INT NOT NULL DEFAULT 0,
  `under_weight` FLOAT NOT NULL DEFAULT 0,
  `weight_limit` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `request_shipping_day` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `request_shipping_id` INT NOT NULL,
  `date` DATETIME,
  `speed_load` INT NOT NULL DEFAULT 0,
  `status` TINYINT NOT NULL DEFAULT 0,
  `price` FLOAT NOT NULL DEFAULT 0,
  `under_weight` INT NOT NULL DEFAULT 0,
  `count_trucks` TINYINT NOT NULL DEFAULT 0,
  `isTimeslot` TINYINT(1) NOT NULL DEFAULT 0,
  `countTimeslots` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `user_current_work` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `user_id` INT NOT NULL,
  `request_day_id` INT NOT NULL DEFAULT 0,
  `request_id` INT NOT NULL DEFAULT 0,
  `date_create` DATETIME,
  `status` TINYINT NOT NULL DEFAULT 0,
  `status_time` DATETIME,
  `step_time` DATETIME,
  `step_id` INT NOT NULL DEFAULT 0,
  `driver_id` INT NOT NULL DEFAULT 0,
  `truck_id` INT NOT NULL DEFAULT 0,
  `trailer_id` INT NOT NULL DEFAULT 0,
  `weight_load` INT NOT NULL DEFAULT 0,
  `weight_unload` INT NOT NULL DEFAULT 0,
  `ttn` VARCHAR(64),
  `ttn_date` DATETIME,
  `ttn_is_return` INT NOT NULL DEFAULT 0,
  `culture_id` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `user_driver` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `driver_id` INT NOT NULL,
  `user_id` INT NOT NULL
);

CREATE TABLE IF NOT EXISTS `user_truck` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `truck_id` INT NOT NULL,
  `user_id` INT NOT NULL
);

CREATE TABLE IF NOT EXISTS `user_trailer` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `trailer_id` INT NOT NULL,
  `user_id` INT NOT NULL
);

-- Водители, машины и прицепы, которые пользователи прислали на проверку
CREATE TABLE IF NOT EXISTS `accreditation_driver` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `name` VARCHAR(255),
  `surname` VARCHAR(255),
  `middle_name` VARCHAR(255),
  `confirm` TINYINT(1) NOT NULL DEFAULT 0,
  `identification_document` INT NOT NULL DEFAULT 1,
  `document_number` VARCHAR(64),
  `phone1` VARCHAR(32),
  `phone2` VARCHAR(32),
  `created_at` DATETIME,
  `updated_at` DATETIME,
  `status` TINYINT(1) NOT NULL DEFAULT 0,
  `wait` TINYINT(1) NOT NULL DEFAULT 0,
  `accreditation_id` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `accreditation_truck` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `plate` VARCHAR(16),
  `brand` VARCHAR(255),
  `tonnage` INT NOT NULL DEFAULT 0,
  `trailer_type` INT NOT NULL DEFAULT 1,
  `identification_document` INT NOT NULL DEFAULT 1,
  `document_number` VARCHAR(64),
  `confirm` TINYINT(1) NOT NULL DEFAULT 0,
  `created_at` DATETIME,
  `updated_at` DATETIME,
  `status` TINYINT(1) NOT NULL DEFAULT 0,
  `wait` TINYINT(1) NOT NULL DEFAULT 0,
  `accreditation_id` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `accreditation_trailer` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `plate` VARCHAR(16),
  `confirm` TINYINT(1) NOT NULL DEFAULT 0,
  `tonnage` INT NOT NULL DEFAULT 0,
  `vehicle_certificate` VARCHAR(64),
  `identification_document` INT NOT NULL DEFAULT 1,
  `document_number` VARCHAR(64),
  `created_at` DATETIME,
  `updated_at` DATETIME,
  `status` TINYINT(1) NOT NULL DEFAULT 0,
  `wait` TINYINT(1) NOT NULL DEFAULT 0
);

-- Записи прошедших аккредитацию водителей и машин
CREATE TABLE IF NOT EXISTS `accreditation_drivers` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `surname` VARCHAR(255),
  `name` VARCHAR(255),
  `middle_name` VARCHAR(255),
  `phone1` VARCHAR(32),
  `phone2` VARCHAR(32),
  `photo` VARCHAR(255),
  `license_scan` VARCHAR(255),
  `creation_date` DATETIME
);

CREATE TABLE IF NOT EXISTS `accreditation_trucks` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `driver_id` BIGINT NOT NULL DEFAULT 0,
  `owner_inn` VARCHAR(12),
  `tag_tid` VARCHAR(64),
  `nfc` INT NOT NULL DEFAULT 0,
  `creation_date` DATETIME,
  `sts_face` VARCHAR(255),
  `sts_back` VARCHAR(255),
  `delete` TINYINT(1) NOT NULL DEFAULT 0,
  `plate` VARCHAR(16)
);

-- Фото водителей, машин и прицепов на сервере фотографий
CREATE TABLE IF NOT EXISTS `images_repository` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `model` VARCHAR(32) NOT NULL,
  `model_id` INT NOT NULL
);

CREATE DATABASE IF NOT EXISTS QuaratraCrm CHARACTER SET utf8mb4;
USE QuaratraCrm;

-- Перевозчики (АТП)
CREATE TABLE IF NOT EXISTS `clients` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `phone` VARCHAR(10)
);

CREATE TABLE IF NOT EXISTS `client_requisites` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `client_id` INT NOT NULL,
  `inn` VARCHAR(12),
  `full_name` VARCHAR(512),
  `short_name` VARCHAR(255),
  `heads_name` VARCHAR(255),
  `heads_phone` VARCHAR(10),
  `plate` VARCHAR(16),
  `surname` VARCHAR(255),
  `name` VARCHAR(255),
  `patron` VARCHAR(255),
  `email` VARCHAR(255),
  `legal_zip_code` VARCHAR(6),
  `legal_region` VARCHAR(255),
  `legal_city` VARCHAR(255),
  `legal_street` VARCHAR(255),
  `legal_house` VARCHAR(32),
  `fact_zip_code` VARCHAR(6),
  `fact_region` VARCHAR(255),
  `fact_city` VARCHAR(255),
  `fact_street` VARCHAR(255),
  `fact_house` VARCHAR(32),
  `bank_name` VARCHAR(255),
  `bank_bik` VARCHAR(9),
  `bank_corr_account` VARCHAR(20),
  `bank_account` VARCHAR(20),
  `scans` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `client_comments` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `client_id` INT NOT NULL,
  `text` TEXT,
  `is_deleted` TINYINT(1) NOT NULL DEFAULT 0,
  `created_at` DATETIME
);

CREATE TABLE IF NOT EXISTS `client_steps` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `client_id` INT NOT NULL,
  `steps` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `client_contracts` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `client_id` INT NOT NULL
);

-- Сканы документов перевозчиков
CREATE TABLE IF NOT EXISTS `image_storage` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `client_id` INT NOT NULL,
  `type` INT NOT NULL,
  `content` LONGBLOB
);

CREATE TABLE IF NOT EXISTS `invoice_okep` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `client_id` INT NOT NULL,
  `number` VARCHAR(64)
);
