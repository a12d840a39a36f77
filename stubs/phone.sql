-- Stand-in for the phone's weather database (\Windows\2330fc3c_manila), owned by its home
-- screen: the two tables as the program reads and writes them, and a handful of rows.
CREATE TABLE countries (country TEXT);
CREATE TABLE cities (cityName TEXT, region TEXT, state TEXT, country TEXT,
                     latitude REAL, longitude REAL, accuweatherCode TEXT);
INSERT INTO countries (country) VALUES ('United States'), ('France'), ('Japan');
INSERT INTO cities VALUES
  ('Charlotte', '', 'NC', 'United States', 35.227, -80.843, '28202'),
  ('Raleigh', '', 'NC', 'United States', 35.780, -78.639, '27601'),
  ('Richmond', '', 'VA', 'United States', 37.541, -77.436, '23219'),
  ('Paris', '', '', 'France', 48.857, 2.352, 'EUR|FR|FR012|PARIS'),
  ('Tokyo', '', '', 'Japan', 35.690, 139.692, 'ASI|JP|JA013|TOKYO');
