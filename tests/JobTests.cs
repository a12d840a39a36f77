using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HTCWeatherMaster.Tests
{
    public class JobTests : Phone
    {
        // Job 1: the start loads countries, both city lists and the Current list, then shows the
        // United States page with NORTH CAROLINA chosen.
        [Fact]
        public void StartLoadsTheListsAndShowsNorthCarolina()
        {
            File.WriteAllText(@"\Windows\2330fc3c_manila-journal", "");
            MainForm form = Start("27601");
            Assert.False(File.Exists(@"\Windows\2330fc3c_manila-journal"));
            Assert.Equal(new[] { "France", "Japan", "United States" }, Get<ListBox>(form, "lbCountry").Items.Cast<string>());
            Assert.Equal(3, Get<ComboBox>(form, "cbACountry").Items.Count);
            Assert.Equal(new[] { "Paris", "Tokyo", "Charlotte", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvWorldCities"), 1));
            Assert.Equal(new[] { "Charlotte", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvUSCities"), 1));
            Assert.Equal(new[] { "Raleigh" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            Assert.Equal(MainForm.PAGE_US, Get<TabControl>(form, "tabControl1").SelectedIndex);
            Assert.Equal("NORTH CAROLINA (NC)", Get<ComboBox>(form, "cbState").Text);
            Assert.Equal(new[] { "Charlotte", "Raleigh" }, Get<ComboBox>(form, "tbCity").Items.Cast<string>());
            Assert.False(Get<ProgressBar>(form, "LoadingBar").Visible);
        }

        [Fact]
        public void StartWithoutDatabaseSaysSo()
        {
            File.Delete(Db);
            Start();
            Assert.Equal(new[] { "The Database file [" + Db + "] was not found!" }, Shown);
        }

        // Job 2: a state fills the City box; a row fills state, city and zip, blank for "NAM|" codes.
        [Fact]
        public void BrowseUsFillsTheFields()
        {
            Rows("INSERT INTO cities VALUES ('Durham', '', 'NC', 'United States', 0, 0, 'NAM|US|NC|DURHAM')");
            MainForm form = Start();
            ComboBox state = Get<ComboBox>(form, "cbState");
            state.SelectedIndex = state.Items.IndexOf("VIRGINIA (VA)");
            Assert.Equal(new[] { "Richmond" }, Get<ComboBox>(form, "tbCity").Items.Cast<string>());
            ListView list = Get<ListView>(form, "lvUSCities");
            Select(list, 1, "Raleigh");
            Assert.Equal("NORTH CAROLINA (NC)", state.Text);
            Assert.Equal("Raleigh", Get<ComboBox>(form, "tbCity").Text);
            Assert.Equal("27601", Get<TextBox>(form, "tbZipCode").Text);
            list.SelectedItems.Clear();
            Select(list, 1, "Durham");
            Assert.Equal("Durham", Get<ComboBox>(form, "tbCity").Text);
            Assert.Equal("", Get<TextBox>(form, "tbZipCode").Text);
        }

        // Job 3: ADD inserts with the built "NAM|" code or the typed zip code, in its sorted place;
        // a code that exists inserts nothing.
        [Fact]
        public void AddUsInsertsTheCityInItsSortedPlace()
        {
            MainForm form = Start();
            Get<ComboBox>(form, "tbCity").Text = "Durham";
            Click(form, "AddButton_Click");
            Get<ComboBox>(form, "tbCity").Text = "Cary";
            Get<TextBox>(form, "tbZipCode").Text = "27511";
            Click(form, "AddButton_Click");
            Click(form, "AddButton_Click");
            Assert.Equal(new[] { "Cary|NC|United States|27511", "Durham|NC|United States|NAM|US|NC|DURHAM" },
                Rows("SELECT cityName, state, country, accuweatherCode FROM cities WHERE cityName IN ('Durham', 'Cary') ORDER BY cityName"));
            Assert.Equal(new[] { "Cary", "Charlotte", "Durham", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvUSCities"), 1));
            Assert.Empty(Shown);
        }

        [Fact]
        public void AddUsWithoutCityIsRefused()
        {
            MainForm form = Start();
            Click(form, "AddButton_Click");
            Assert.Equal(new[] { "Invalid City Name!" }, Shown);
            Assert.Equal(5, Rows("SELECT * FROM cities").Count);
        }

        // Job 4: SET adds the new city and appends its code once to the Current list.
        [Fact]
        public void SetUsAddsTheCityAndShowsIt()
        {
            MainForm form = Start("27601");
            Get<ComboBox>(form, "tbCity").Text = "Durham";
            Click(form, "SetButton_Click");
            Click(form, "SetButton_Click");
            Assert.Equal("27601,NAM|US|NC|DURHAM", CityList);
            Assert.Single(Rows("SELECT * FROM cities WHERE accuweatherCode = 'NAM|US|NC|DURHAM'"));
            Assert.Equal(new[] { "Raleigh", "Durham" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            Assert.Empty(Shown);
        }

        // Job 5: a country enables and clears the fields; a row fills state, city, code and country.
        [Fact]
        public void BrowseWorldWideFillsTheFields()
        {
            MainForm form = Start();
            Page(form, MainForm.PAGE_WORLDWIDE);
            ComboBox country = Get<ComboBox>(form, "cbACountry");
            TextBox city = Get<TextBox>(form, "tbACity");
            Assert.False(city.Enabled);
            city.Text = "old";
            country.SelectedIndex = country.Items.IndexOf("France");
            Assert.True(city.Enabled && Get<TextBox>(form, "tbACode").Enabled && Get<TextBox>(form, "tbAState").Enabled);
            Assert.Equal("", city.Text);
            Select(Get<ListView>(form, "lvWorldCities"), 1, "Tokyo");
            Assert.Equal("Tokyo", city.Text);
            Assert.Equal("ASI|JP|JA013|TOKYO", Get<TextBox>(form, "tbACode").Text);
            Assert.Equal("", Get<TextBox>(form, "tbAState").Text);
            Assert.Equal("Japan", country.Text);
        }

        // Job 6: ADD puts the city into the database and its country's place in the list; a US city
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
            Click(form, "AddButton_Click");
            country.SelectedIndex = country.Items.IndexOf("United States");
            Get<TextBox>(form, "tbAState").Text = "NC";
            Get<TextBox>(form, "tbACity").Text = "Durham";
            Get<TextBox>(form, "tbACode").Text = "27701";
            Click(form, "AddButton_Click");
            Assert.Equal(new[] { "Lyon||France|EUR|FR|LYON", "Durham|NC|United States|27701" },
                Rows("SELECT cityName, state, country, accuweatherCode FROM cities WHERE latitude = 0"));
            Assert.Equal(new[] { "Lyon", "Paris", "Tokyo", "Charlotte", "Durham", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvWorldCities"), 1));
            Assert.Equal(new[] { "Charlotte", "Durham", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvUSCities"), 1));
            Assert.Empty(Shown);
        }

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
            country.Text = "";
            Click(form, "AddButton_Click");
            Assert.Equal(new[] { "Invalid City Name!", "Invalid Accuweather Code!", "Invalid Country!" }, Shown);
            Assert.Equal(5, Rows("SELECT * FROM cities").Count);
        }

        // Job 7: SET on World-Wide appends the chosen city's code to the Current list.
        [Fact]
        public void SetWorldWideShowsTheCity()
        {
            MainForm form = Start("27601");
            Page(form, MainForm.PAGE_WORLDWIDE);
            Select(Get<ListView>(form, "lvWorldCities"), 1, "Tokyo");
            Click(form, "SetButton_Click");
            Assert.Equal("27601,ASI|JP|JA013|TOKYO", CityList);
            Assert.Equal(new[] { "Raleigh", "Tokyo" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            Assert.Equal(5, Rows("SELECT * FROM cities").Count);
            Assert.Empty(Shown);
        }

        // Job 8, after a SET of a city that exists: the country reaches the database and both lists.
        [Fact]
        public void AddCountryAfterSetOfAnExistingCity()
        {
            MainForm form = Start();
            Get<ComboBox>(form, "tbCity").Text = "Raleigh";
            Get<TextBox>(form, "tbZipCode").Text = "27601";
            Click(form, "SetButton_Click");
            Assert.Equal("27601", CityList);
            Page(form, MainForm.PAGE_COUNTRY);
            Get<TextBox>(form, "tbNewCountry").Text = "Germany";
            Click(form, "AddButton_Click");
            Assert.Contains("Germany", Rows("SELECT country FROM countries"));
            Assert.Contains("Germany", Get<ListBox>(form, "lbCountry").Items.Cast<string>());
            Assert.Contains("Germany", Get<ComboBox>(form, "cbACountry").Items.Cast<string>());
            Assert.Empty(Shown);
        }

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

        // Job 15: name, version, the placeholder picture and the help text from the resources.
        [Fact]
        public void AboutPageShowsItsResources()
        {
            MainForm form = Start();
            Page(form, MainForm.PAGE_ABOUT);
            Assert.NotNull(Get<PictureBox>(form, "pictureBox1").Image);
            TextBox help = Get<TextBox>(form, "HelpBox");
            Assert.True(help.Visible);
            Assert.Contains("Auto-Config", help.Text);
            Assert.Equal("Version 1.3", Get<Label>(form, "label13").Text);
        }

        // Job 13: without the storage card file, -cooked writes the startup entry and exits.
        [Fact]
        public void CookedWithoutCardWritesTheStartupEntryOnce()
        {
            string command = @"\Windows\HTCWeatherMaster.exe -firststart";
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-cooked" } });
            Assert.Equal(command.Length + "#" + command + Environment.NewLine, File.ReadAllText(Link));
            File.WriteAllText(Link, "kept");
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-cooked" } });
            Assert.Equal("kept", File.ReadAllText(Link));
            Assert.Empty(Application.OpenForms);
        }
    }
}
