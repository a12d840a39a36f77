/*
 * Drives MainForm end to end through the Phone base class. Each test starts the form with a chosen
 * Weather.CityList value, sets control fields found by reflection, and invokes click handlers by
 * name. It then checks the database rows, the list views, the registry list and the message boxes
 * recorded in Shown. Start runs the load step directly, so every test begins with the countries,
 * both city lists and the Current list already filled. Extra rows are inserted through Rows before
 * Start so that the load picks them up, while the -cooked and -firststart tests call the
 * assembly's entry point instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

namespace HTCWeatherMaster.Tests
{
    /// <summary>
    /// Phone gives each test a fresh folder, database and Weather.CityList, and records every
    /// message box into Shown, answering each with Answer.
    /// </summary>
    public class JobTests : Phone
    {
        /// <summary>
        /// Two entries in the XmlSerializer layout for List&lt;CityDBEntry&gt;, whose default root
        /// name is ArrayOfCityDBEntry; an empty &lt;state /&gt; reads back as an empty string. Lyon
        /// is not among the cities expected at start while Paris is, so a restore shows one insert
        /// and one skip.
        /// </summary>
        const string CardXml = "<ArrayOfCityDBEntry>"
            + "<CityDBEntry><cityName>Lyon</cityName><state /><country>France</country><accuweatherCode>EUR|FR|LYON</accuweatherCode></CityDBEntry>"
            + "<CityDBEntry><cityName>Paris</cityName><state /><country>France</country><accuweatherCode>EUR|FR|FR012|PARIS</accuweatherCode></CityDBEntry>"
            + "</ArrayOfCityDBEntry>";

        /// <summary>
        /// Starts the program through its entry point with one command-line argument, as the
        /// -cooked and -firststart tests need.
        /// </summary>
        static void RunProgram(string arg)
        {
            // The argument array is wrapped once more so Invoke passes it as the single string[]
            // parameter of the static entry point instead of spreading it into separate arguments.
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new[] { arg } });
        }

        // The start loads countries, both city lists and the Current list, then shows the
        // United States page with NORTH CAROLINA chosen.
        [Fact]
        public void StartLoadsTheListsAndShowsNorthCarolina()
        {
            // An empty file at this path must be gone after Start, so the load is expected to
            // remove it.
            File.WriteAllText(@"\Windows\2330fc3c_manila-journal", "");
            MainForm form = Start("27601");
            Assert.False(File.Exists(@"\Windows\2330fc3c_manila-journal"));
            // Countries come out sorted, and the World-Wide list groups its cities by country in
            // that same order.
            Assert.Equal(new[] { "France", "Japan", "United States" }, Get<ListBox>(form, "lbCountry").Items.Cast<string>());
            Assert.Equal(3, Get<ComboBox>(form, "cbACountry").Items.Count);
            Assert.Equal(new[] { "Paris", "Tokyo", "Charlotte", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvWorldCities"), 1));
            Assert.Equal(new[] { "Charlotte", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvUSCities"), 1));
            // Only Raleigh shows in the Current list because 27601 is the only code in
            // Weather.CityList.
            Assert.Equal(new[] { "Raleigh" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            Assert.Equal(MainForm.PAGE_US, Get<TabControl>(form, "tabControl1").SelectedIndex);
            Assert.Equal("NORTH CAROLINA (NC)", Get<ComboBox>(form, "cbState").Text);
            // The City box holds only the chosen state's cities, so Richmond is left out.
            Assert.Equal(new[] { "Charlotte", "Raleigh" }, Get<ComboBox>(form, "tbCity").Items.Cast<string>());
            Assert.False(Get<ProgressBar>(form, "LoadingBar").Visible);
        }

        /// <summary>
        /// Deleting the database before Start makes the load report its exact path in one message
        /// box and nothing else.
        /// </summary>
        [Fact]
        public void StartWithoutDatabaseSaysSo()
        {
            File.Delete(Db);
            Start();
            Assert.Equal(new[] { "The Database file [" + Db + "] was not found!" }, Shown);
        }

        // A state fills the City box; a row fills state, city and zip, blank for "NAM|" codes.
        [Fact]
        public void BrowseUsFillsTheFields()
        {
            // Rows also runs statements that return no rows. Inserting before Start lets the load
            // put Durham into the lists with a code that starts with NAM| rather than being a zip
            // code.
            Rows("INSERT INTO cities VALUES ('Durham', '', 'NC', 'United States', 0, 0, 'NAM|US|NC|DURHAM')");
            MainForm form = Start();
            ComboBox state = Get<ComboBox>(form, "cbState");
            // Picking Virginia refills the City box with that state's cities alone.
            state.SelectedIndex = state.Items.IndexOf("VIRGINIA (VA)");
            Assert.Equal(new[] { "Richmond" }, Get<ComboBox>(form, "tbCity").Items.Cast<string>());
            ListView list = Get<ListView>(form, "lvUSCities");
            // Selecting a row sets the state box back to the row's state and shows Raleigh's code
            // 27601 as the zip.
            Select(list, 1, "Raleigh");
            Assert.Equal("NORTH CAROLINA (NC)", state.Text);
            Assert.Equal("Raleigh", Get<ComboBox>(form, "tbCity").Text);
            Assert.Equal("27601", Get<TextBox>(form, "tbZipCode").Text);
            // Durham's code is a NAM| code, so the zip box is cleared rather than showing the
            // code.
            Select(list, 1, "Durham");
            Assert.Equal("Durham", Get<ComboBox>(form, "tbCity").Text);
            Assert.Equal("", Get<TextBox>(form, "tbZipCode").Text);
        }

        // ADD inserts with the built "NAM|" code or the typed zip code, in its sorted place;
        // a code that exists inserts nothing.
        [Fact]
        public void AddUsInsertsTheCityInItsSortedPlace()
        {
            // With no zip typed, the code is built from the state chosen at start and the city, so
            // Durham becomes NAM|US|NC|DURHAM.
            MainForm form = Start();
            Get<ComboBox>(form, "tbCity").Text = "Durham";
            Click(form, "AddButton_Click");
            Get<ComboBox>(form, "tbCity").Text = "Cary";
            Get<TextBox>(form, "tbZipCode").Text = "27511";
            Click(form, "AddButton_Click");
            // The repeated click sends Cary again with code 27511; the query below still finds it
            // once, and no message is shown.
            Click(form, "AddButton_Click");
            Assert.Equal(new[] { "Cary|NC|United States|27511", "Durham|NC|United States|NAM|US|NC|DURHAM" },
                Rows("SELECT cityName, state, country, accuweatherCode FROM cities WHERE cityName IN ('Durham', 'Cary') ORDER BY cityName"));
            // New rows take their sorted place: Cary goes before Charlotte, and Durham goes
            // between Charlotte and Raleigh.
            Assert.Equal(new[] { "Cary", "Charlotte", "Durham", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvUSCities"), 1));
            Assert.Empty(Shown);
        }

        /// <summary>
        /// An empty City box stops ADD with one message, and the five starting rows stay the only
        /// ones.
        /// </summary>
        [Fact]
        public void AddUsWithoutCityIsRefused()
        {
            MainForm form = Start();
            Click(form, "AddButton_Click");
            Assert.Equal(new[] { "Invalid City Name!" }, Shown);
            Assert.Equal(5, Rows("SELECT * FROM cities").Count);
        }

        // SET adds the new city and appends its code once to the Current list, even where
        // another listed code begins with it.
        [Fact]
        public void SetUsAddsTheCityAndShowsIt()
        {
            // The starting list holds a code that begins with NAM|US|NC|DURHAM without being equal
            // to it, and that code belongs to no city in the database.
            MainForm form = Start("NAM|US|NC|DURHAM HEIGHTS,27601");
            Get<ComboBox>(form, "tbCity").Text = "Durham";
            Click(form, "SetButton_Click");
            // The second SET must neither append the code again nor insert a second row.
            Click(form, "SetButton_Click");
            Assert.Equal("NAM|US|NC|DURHAM HEIGHTS,27601,NAM|US|NC|DURHAM", CityList);
            Assert.Single(Rows("SELECT * FROM cities WHERE accuweatherCode = 'NAM|US|NC|DURHAM'"));
            // DURHAM HEIGHTS has no row, so only Raleigh and the new Durham appear.
            Assert.Equal(new[] { "Raleigh", "Durham" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            Assert.Empty(Shown);
        }

        // A country enables and clears the fields; a row fills state, city, code and country.
        [Fact]
        public void BrowseWorldWideFillsTheFields()
        {
            MainForm form = Start();
            Page(form, MainForm.PAGE_WORLDWIDE);
            ComboBox country = Get<ComboBox>(form, "cbACountry");
            TextBox city = Get<TextBox>(form, "tbACity");
            // Until a country is picked, the city box is disabled.
            Assert.False(city.Enabled);
            // Text typed before the country choice must be cleared by that choice.
            city.Text = "old";
            country.SelectedIndex = country.Items.IndexOf("France");
            Assert.True(city.Enabled && Get<TextBox>(form, "tbACode").Enabled && Get<TextBox>(form, "tbAState").Enabled);
            Assert.Equal("", city.Text);
            // Selecting a row from another country switches the country box to Japan, and Tokyo's
            // empty state shows as blank.
            Select(Get<ListView>(form, "lvWorldCities"), 1, "Tokyo");
            Assert.Equal("Tokyo", city.Text);
            Assert.Equal("ASI|JP|JA013|TOKYO", Get<TextBox>(form, "tbACode").Text);
            Assert.Equal("", Get<TextBox>(form, "tbAState").Text);
            Assert.Equal("Japan", country.Text);
        }

        // ADD puts the city into the database and its country's place in the list; a US city
        // also goes into the US list.
        [Fact]
        public void AddWorldWideInsertsInBothLists()
        {
            MainForm form = Start();
            Page(form, MainForm.PAGE_WORLDWIDE);
            ComboBox country = Get<ComboBox>(form, "cbACountry");
            country.SelectedIndex = country.Items.IndexOf("France");
            Get<TextBox>(form, "tbACity").Text = "Lyon";
            Get<TextBox>(form, "tbACode").Text = "EUR|FR|LYON";
            // The World-Wide ADD stores the typed code as it is.
            Click(form, "AddButton_Click");
            country.SelectedIndex = country.Items.IndexOf("United States");
            // For United States the typed state NC is stored, and the row also lands in the US
            // list.
            Get<TextBox>(form, "tbAState").Text = "NC";
            Get<TextBox>(form, "tbACity").Text = "Durham";
            Get<TextBox>(form, "tbACode").Text = "27701";
            Click(form, "AddButton_Click");
            // latitude = 0 is expected to match only the two rows these ADD clicks made.
            Assert.Equal(new[] { "Lyon||France|EUR|FR|LYON", "Durham|NC|United States|27701" },
                Rows("SELECT cityName, state, country, accuweatherCode FROM cities WHERE latitude = 0"));
            // Lyon comes first because France sorts first, and within United States Durham falls
            // between Charlotte and Raleigh.
            Assert.Equal(new[] { "Lyon", "Paris", "Tokyo", "Charlotte", "Durham", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvWorldCities"), 1));
            Assert.Equal(new[] { "Charlotte", "Durham", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvUSCities"), 1));
            Assert.Empty(Shown);
        }

        /// <summary>
        /// Checks run in the order city, code, country: each click fills one more field and gets
        /// the next message, and no row is added.
        /// </summary>
        [Fact]
        public void AddWorldWideWithAnEmptyFieldIsRefused()
        {
            MainForm form = Start();
            Page(form, MainForm.PAGE_WORLDWIDE);
            ComboBox country = Get<ComboBox>(form, "cbACountry");
            country.SelectedIndex = country.Items.IndexOf("France");
            Click(form, "AddButton_Click");
            Get<TextBox>(form, "tbACity").Text = "Lyon";
            Click(form, "AddButton_Click");
            Get<TextBox>(form, "tbACode").Text = "EUR|FR|LYON";
            // Clearing the country text makes the third click fail on the country even though
            // France was selected.
            country.Text = "";
            Click(form, "AddButton_Click");
            Assert.Equal(new[] { "Invalid City Name!", "Invalid Accuweather Code!", "Invalid Country!" }, Shown);
            Assert.Equal(5, Rows("SELECT * FROM cities").Count);
        }

        // SET on World-Wide appends the chosen city's code to the Current list.
        [Fact]
        public void SetWorldWideShowsTheCity()
        {
            MainForm form = Start("27601");
            Page(form, MainForm.PAGE_WORLDWIDE);
            Select(Get<ListView>(form, "lvWorldCities"), 1, "Tokyo");
            Click(form, "SetButton_Click");
            // SET on this page only appends Tokyo's code; the row count staying at five shows that
            // nothing is inserted.
            Assert.Equal("27601,ASI|JP|JA013|TOKYO", CityList);
            Assert.Equal(new[] { "Raleigh", "Tokyo" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            Assert.Equal(5, Rows("SELECT * FROM cities").Count);
            Assert.Empty(Shown);
        }

        // After a SET of a city that exists, an added country reaches the database and both lists.
        [Fact]
        public void AddCountryAfterSetOfAnExistingCity()
        {
            MainForm form = Start();
            Get<ComboBox>(form, "tbCity").Text = "Raleigh";
            Get<TextBox>(form, "tbZipCode").Text = "27601";
            // Raleigh with zip 27601 already exists, so SET appends its code to the empty list
            // without inserting a row.
            Click(form, "SetButton_Click");
            Assert.Equal("27601", CityList);
            Page(form, MainForm.PAGE_COUNTRY);
            Get<TextBox>(form, "tbNewCountry").Text = "Germany";
            // On the Countries page ADD puts the typed country into the countries table and into
            // both country lists.
            Click(form, "AddButton_Click");
            Assert.Contains("Germany", Rows("SELECT country FROM countries"));
            Assert.Contains("Germany", Get<ListBox>(form, "lbCountry").Items.Cast<string>());
            Assert.Contains("Germany", Get<ComboBox>(form, "cbACountry").Items.Cast<string>());
            Assert.Empty(Shown);
        }

        /// <summary>
        /// The existence check ignores case: france matches France, so one message appears and the
        /// table keeps its three countries.
        /// </summary>
        [Fact]
        public void AddCountryThatExistsIsRefused()
        {
            MainForm form = Start();
            Page(form, MainForm.PAGE_COUNTRY);
            Get<TextBox>(form, "tbNewCountry").Text = "france";
            Click(form, "AddButton_Click");
            Assert.Equal(new[] { "The Country you are trying to add already exists in the database." }, Shown);
            Assert.Equal(3, Rows("SELECT country FROM countries").Count);
        }

        // US page: after Yes, the city leaves the database, both lists and the Current list.
        [Fact]
        public void DeleteUsRemovesTheCityEverywhere()
        {
            MainForm form = Start("28202,27601,23219");
            Select(Get<ListView>(form, "lvUSCities"), 1, "Raleigh");
            // The one recorded message is the confirmation, which is answered Yes by default.
            Delete(form);
            Assert.Single(Shown);
            Assert.Empty(Rows("SELECT * FROM cities WHERE cityName = 'Raleigh'"));
            Assert.DoesNotContain("Raleigh", Column(Get<ListView>(form, "lvUSCities"), 1));
            Assert.DoesNotContain("Raleigh", Column(Get<ListView>(form, "lvWorldCities"), 1));
            // Only Raleigh's code 27601 leaves the Current list, and the other codes keep their
            // order.
            Assert.Equal("28202,23219", CityList);
            Assert.Equal(new[] { "Charlotte", "Richmond" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            ListView list = Get<ListView>(form, "lvUSCities");
            Select(list, 1, "Charlotte");
            // After Raleigh is gone the list is Charlotte, Richmond, so item 1 is Richmond. Both
            // are deleted together, which empties the list and the Current codes.
            list.Items[1].Selected = true;
            Delete(form);
            Assert.Empty(list.Items);
            Assert.Equal("", CityList);
        }

        [Fact]
        public void DeleteAnsweredNoKeepsTheCity()
        {
            // Answering No to the confirmation leaves the row and the list unchanged.
            Answer = DialogResult.No;
            MainForm form = Start();
            Select(Get<ListView>(form, "lvUSCities"), 1, "Raleigh");
            Delete(form);
            Assert.Single(Shown);
            Assert.Single(Rows("SELECT * FROM cities WHERE cityName = 'Raleigh'"));
            Assert.Contains("Raleigh", Column(Get<ListView>(form, "lvUSCities"), 1));
        }

        // World-Wide page: a city outside the US goes; a US row is sent to the US page.
        [Fact]
        public void DeleteWorldWideRemovesOnlyCitiesOutsideTheUs()
        {
            MainForm form = Start("EUR|FR|FR012|PARIS,27601");
            Page(form, MainForm.PAGE_WORLDWIDE);
            ListView list = Get<ListView>(form, "lvWorldCities");
            Select(list, 1, "Paris");
            // Item 1 is Tokyo, next after Paris, so both go in one delete; only Paris was in the
            // Current list.
            list.Items[1].Selected = true;
            Delete(form);
            Assert.Empty(Rows("SELECT * FROM cities WHERE cityName IN ('Paris', 'Tokyo')"));
            Assert.Equal(new[] { "Charlotte", "Raleigh", "Richmond" }, Column(list, 1));
            Assert.Equal("27601", CityList);
            Select(list, 1, "Raleigh");
            // Clearing Shown lets the last message be checked as the refusal for a US row, and
            // that row stays in the database.
            Shown.Clear();
            Delete(form);
            Assert.Equal("Please use the US Cities tab to delete US Cities", Shown.Last());
            Assert.Single(Rows("SELECT * FROM cities WHERE cityName = 'Raleigh'"));
        }

        // Countries page: the country and its cities go; United States is refused.
        [Fact]
        public void DeleteCountryRemovesItsCities()
        {
            // A second French city shows that the delete removes every city of the country.
            Rows("INSERT INTO cities VALUES ('Lyon', '', '', 'France', 0, 0, 'EUR|FR|LYON')");
            MainForm form = Start("EUR|FR|FR012|PARIS,27601");
            Page(form, MainForm.PAGE_COUNTRY);
            ListBox countries = Get<ListBox>(form, "lbCountry");
            countries.SelectedItem = "France";
            Delete(form);
            Assert.Single(Shown);
            // The table keeps its own row order, while the list box stays sorted.
            Assert.Equal(new[] { "United States", "Japan" }, Rows("SELECT country FROM countries"));
            Assert.Empty(Rows("SELECT * FROM cities WHERE country = 'France'"));
            Assert.Equal(new[] { "Japan", "United States" }, countries.Items.Cast<string>());
            Assert.DoesNotContain("France", Get<ComboBox>(form, "cbACountry").Items.Cast<string>());
            Assert.Equal(new[] { "Tokyo", "Charlotte", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvWorldCities"), 1));
            // The Current list no longer shows Paris once France is gone.
            Assert.Equal(new[] { "Raleigh" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            countries.SelectedItem = "United States";
            // United States is refused with a message and keeps its three cities.
            Delete(form);
            Assert.Equal("Don't think so dude!", Shown.Last());
            Assert.Equal(3, Rows("SELECT * FROM cities WHERE country = 'United States'").Count);
        }

        // UP and DOWN move the selected city and Weather.CityList follows; DELETE removes
        // one code, DELETE ALL empties the list, the cities staying in the database.
        [Fact]
        public void CurrentPageMovesAndDeletes()
        {
            MainForm form = Start("28202,27601,23219");
            Page(form, MainForm.PAGE_CURRENT);
            // On this page the two menu buttons are relabelled UP and DOWN, and their handlers
            // move cities.
            Assert.Equal("UP", Get<MenuItem>(form, "AddButton").Text);
            Assert.Equal("DOWN", Get<MenuItem>(form, "SetButton").Text);
            ListView current = Get<ListView>(form, "lvCurrentCities");
            Select(current, 0, "Raleigh");
            // Raleigh, code 27601, moves up one place, so 28202,27601,23219 becomes
            // 27601,28202,23219.
            Click(form, "AddButton_Click");
            Assert.Equal("27601,28202,23219", CityList);
            Select(current, 0, "Charlotte");
            // Charlotte, code 28202, moves down to the end, so 27601,28202,23219 becomes
            // 27601,23219,28202.
            Click(form, "SetButton_Click");
            Assert.Equal("27601,23219,28202", CityList);
            Assert.Equal(new[] { "Raleigh", "Richmond", "Charlotte" }, Column(current, 0));
            Select(current, 0, "Richmond");
            Click(form, "CurDeleteClicked");
            Assert.Equal("27601,28202", CityList);
            Assert.Equal(new[] { "Raleigh", "Charlotte" }, Column(current, 0));
            Click(form, "CurDeleteAllClicked");
            Assert.Equal("", CityList);
            Assert.Empty(current.Items);
            // Deleting from the Current list leaves all five rows in the database.
            Assert.Equal(5, Rows("SELECT * FROM cities").Count);
        }

        [Fact]
        public void CurrentListKeepsItsEndsAndUnknownCodes()
        {
            // 99999 and 128202 match no city and are not shown. 128202 ends with Charlotte's code
            // 28202, so a match on part of a code would show up here.
            MainForm form = Start("99999,128202,28202,27601");
            Page(form, MainForm.PAGE_CURRENT);
            ListView current = Get<ListView>(form, "lvCurrentCities");
            Assert.Equal(new[] { "Charlotte", "Raleigh" }, Column(current, 0));
            Select(current, 0, "Charlotte");
            // Charlotte is the first shown city, so UP leaves the codes unchanged; the unshown
            // codes ahead of it are not places it moves into.
            Click(form, "AddButton_Click");
            Assert.Equal("99999,128202,28202,27601", CityList);
            Select(current, 0, "Raleigh");
            // Raleigh is last, so DOWN changes nothing.
            Click(form, "SetButton_Click");
            Assert.Equal("99999,128202,28202,27601", CityList);
            Select(current, 0, "Charlotte");
            // Only the exact code 28202 is removed, and 128202 stays.
            Click(form, "CurDeleteClicked");
            Assert.Equal("99999,128202,27601", CityList);
            Select(current, 0, "Raleigh");
            Click(form, "CurDeleteClicked");
            Assert.Equal("99999,128202", CityList);
        }

        // The Current cities, in their order, go to the storage card file.
        [Fact]
        public void SaveWritesTheCurrentCitiesToTheCard()
        {
            MainForm form = Start("EUR|FR|FR012|PARIS,27601");
            Click(form, "btnSave_Click");
            Assert.Empty(Shown);
            List<CityDBEntry> saved;
            // The card is read back with the same serializer type, so its entries come in
            // Current-list order: Paris, then Raleigh.
            using (var reader = new StreamReader(Card))
                saved = (List<CityDBEntry>)new XmlSerializer(typeof(List<CityDBEntry>)).Deserialize(reader);
            Assert.Equal(new[] { "Paris||France|EUR|FR|FR012|PARIS", "Raleigh|NC|United States|27601" },
                saved.Select(c => c.cityName + "|" + c.state + "|" + c.country + "|" + c.accuweatherCode));
        }

        [Fact]
        public void SaveWithEmptyCurrentListIsRefused()
        {
            // With no Current cities, save shows one message and writes no file.
            MainForm form = Start();
            Click(form, "btnSave_Click");
            Assert.Equal(new[] { "You need to select at least one city before creating the save file." }, Shown);
            Assert.False(File.Exists(Card));
        }

        // The card's cities that the database lacks are inserted, their codes that the
        // Current list lacks appended, and the lists reloaded.
        [Fact]
        public void RestoreAddsTheCardsCities()
        {
            MainForm form = Start("27601");
            // The card is written after Start, so the restore runs on an already loaded form.
            File.WriteAllText(Card, CardXml);
            // Paris already exists and is not inserted twice, while Lyon is new.
            Click(form, "btnRestore_Click");
            Assert.Empty(Shown);
            Assert.Equal(new[] { "Lyon||France|EUR|FR|LYON", "Paris||France|EUR|FR|FR012|PARIS" },
                Rows("SELECT cityName, state, country, accuweatherCode FROM cities WHERE country = 'France' ORDER BY cityName"));
            // Both card codes are appended after 27601 in card order.
            Assert.Equal("27601,EUR|FR|LYON,EUR|FR|FR012|PARIS", CityList);
            Assert.Equal(new[] { "Raleigh", "Lyon", "Paris" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            Assert.Contains("Lyon", Column(Get<ListView>(form, "lvWorldCities"), 1));
        }

        [Fact]
        public void RestoreWithoutCardSaysSo()
        {
            // The message names the card path, and the Current list stays empty.
            MainForm form = Start();
            Click(form, "btnRestore_Click");
            Assert.Equal(new[] { Card + " does not exist!" }, Shown);
            Assert.Equal("", CityList);
        }

        // With the card there, -cooked restores it and exits without the startup entry.
        [Fact]
        public void CookedWithCardRestoresIt()
        {
            File.WriteAllText(Card, CardXml);
            // The program exits on its own, and no form may stay open afterwards.
            RunProgram("-cooked");
            Assert.Equal("EUR|FR|LYON,EUR|FR|FR012|PARIS", CityList);
            Assert.Single(Rows("SELECT * FROM cities WHERE cityName = 'Lyon'"));
            // With a card present, no startup entry is written.
            Assert.False(File.Exists(Link));
            Assert.Empty(Application.OpenForms);
        }

        // -firststart deletes the startup entry, then opens the window as at the start.
        [Fact]
        public void FirstStartDeletesTheEntryAndOpens()
        {
            // The entry exists before the run so that the test can see -firststart remove it.
            File.WriteAllText(Link, "41#x");
            string state = null;
            // The Tick handler runs on this thread while the program's window is open, checking
            // every 100 ms.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    MainForm form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                    // Ticks are skipped until the form is open and its LoadTimer is off.
                    if (form == null || Get<Timer>(form, "LoadTimer").Enabled)
                        return;
                    // The handler records the chosen state and whether the entry still exists,
                    // then closes the form so the program ends.
                    state = Get<ComboBox>(form, "cbState").Text + "|" + File.Exists(Link);
                    form.Close();
                };
                timer.Start();
                RunProgram("-firststart");
            }
            // If no tick ever found the loaded form, state stays null and this assertion fails.
            Assert.Equal("NORTH CAROLINA (NC)|False", state);
        }

        // The keyboard is up while the City or Zip Code box has the focus.
        [Fact]
        public void KeyboardFollowsTheFocus()
        {
            MainForm form = Start();
            // DoEvents lets the focus change deliver its events before Sip.Visible is read.
            Get<ComboBox>(form, "tbCity").Focus();
            Application.DoEvents();
            Assert.True(Sip.Visible);
            Get<ListView>(form, "lvUSCities").Focus();
            Application.DoEvents();
            Assert.False(Sip.Visible);
            Get<TextBox>(form, "tbZipCode").Focus();
            Application.DoEvents();
            Assert.True(Sip.Visible);
        }

        // Name, version, the placeholder picture and the help text from the resources.
        [Fact]
        public void AboutPageShowsItsResources()
        {
            MainForm form = Start();
            Page(form, MainForm.PAGE_ABOUT);
            // The picture box must hold an image, and the help box must show text containing
            // Auto-Config.
            Assert.NotNull(Get<PictureBox>(form, "pictureBox1").Image);
            TextBox help = Get<TextBox>(form, "HelpBox");
            Assert.True(help.Visible);
            Assert.Contains("Auto-Config", help.Text);
            Assert.Equal("Version 1.3", Get<Label>(form, "label13").Text);
        }

        // Without the storage card file, -cooked writes the startup entry and exits.
        [Fact]
        public void CookedWithoutCardWritesTheStartupEntryOnce()
        {
            // The expected entry is the command's length, '#', the command and a newline; this
            // command is 41 characters long.
            string command = @"\Windows\HTCWeatherMaster.exe -firststart";
            RunProgram("-cooked");
            Assert.Equal(command.Length + "#" + command + Environment.NewLine, File.ReadAllText(Link));
            // Replacing the entry shows that a second run leaves an existing entry alone.
            File.WriteAllText(Link, "kept");
            RunProgram("-cooked");
            Assert.Equal("kept", File.ReadAllText(Link));
            Assert.Empty(Application.OpenForms);
        }
    }
}
