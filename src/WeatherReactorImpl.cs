/*
 * Looks up the weather at the device location and drives other behaviors from it. Fire starts
 * RecalculateWeather, which first runs GetWoeid to turn coordinates into a location id. It then
 * requests the forecast feed for that id, parses condition and temperature from the XML, and calls
 * FireReactors. The condition string built by CalculateCondition selects one of six reactor lists
 * by name, while the temperature goes to every control reactor and text mesh. A failed request at
 * either stage ends the chain with only a log entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Utilities;

/// <summary>
/// This reactor relies on a webservice to fetch details about the current
/// weather at the device's location. Once fetched, the reactors listed for
/// the current condition are fired, and the temperature is passed to the
/// temperature reactors and shown on the temperature meshes.
/// </summary>
public abstract class WeatherReactorImpl : FireReactorBase
{
    #region components
    /// <summary>
    /// These list names must match the strings CalculateCondition can produce, such as RainyDay or
    /// ClearNight, because FireReactors picks a list by that text.
    /// </summary>
    public List<FireReactorBase> SunnyDay;
    public List<FireReactorBase> CloudyDay;
    public List<FireReactorBase> RainyDay;
	
    public List<FireReactorBase> ClearNight;
    public List<FireReactorBase> CloudyNight;
    public List<FireReactorBase> RainyNight;
    #endregion
	
    #region Temperature
    public List<ControlReactorBase> TemperatureReactors;
    public List<TextMesh> TemperatureMeshes;   
    public Font TemperatureFont;
    #endregion

    #region Private Variables
    private string latitude;
    private string longtitude;

    /// <summary>
    /// Set only when a lookup succeeds, so a failed later lookup leaves the previous id in place
    /// and it is reused.
    /// </summary>
    private string woeid;
    private XmlDocument xmlDoc_woeid;
    #endregion

    /// <summary>
    /// Holds the key built by CalculateCondition: a weather state followed by Day or Night.
    /// </summary>
    private string condition = string.Empty;    
    private int temperature;

    private XmlDocument xmlDoc;
    /// <summary>
    /// The location id is appended directly to this base to form the forecast request.
    /// </summary>
    private string url = "http://weather.yahooapis.com/forecastrss?w=";

    private static Dictionary<string, int> tg;

    public override void Fire()
    {
        StartCoroutine(RecalculateWeather());
    }

    private void FireReactors()
    {
        // Starts as an empty list, so a condition that matches no case fires nothing. A matched
        // list is used by reference, not copied.
        List<FireReactorBase> SetOfReactors = new List<FireReactorBase>();
        switch (condition)
        {
            case "SunnyDay": SetOfReactors = SunnyDay; break;
            case "CloudyDay": SetOfReactors = CloudyDay; break;
            case "RainyDay": SetOfReactors = RainyDay; break;
            case "ClearNight": SetOfReactors = ClearNight; break;
            case "CloudyNight": SetOfReactors = CloudyNight; break;
            case "RainyNight": SetOfReactors = RainyNight; break;
        }

        foreach(FireReactorBase reactor in SetOfReactors)
        {
            if (reactor != null)
            {
               reactor.Fire();
            }
            else
            {
                Debug.LogError("Condition reactor not specified.");
            }
        }

        // Every temperature reactor gets the same integer reading whatever the condition, even
        // when no condition list matched.
        foreach(ControlReactorBase tempReactor in TemperatureReactors)
        {
            if (tempReactor != null)
            {
               tempReactor.Control(temperature);
            }
            else
            {
                Debug.LogError("Temperature reactor not specified.");
            }
        }

        foreach (TextMesh mesh in TemperatureMeshes)
        {
            if (mesh != null)
            {
               SetTemperatureLabel(mesh);
            }
            else
            {
                Debug.LogError("Temperature mesh not specified.");
            }
        }
    }

    private void SetTemperatureLabel(TextMesh mesh)
    {
        string labelText = temperature.ToString();

        // The font is only reassigned when the mesh's current font differs from TemperatureFont.
        if(mesh.font == null || mesh.font != TemperatureFont)
        {
            mesh.font = TemperatureFont;
        }

        // A reading of 72 becomes the text 72°F.
        mesh.text = labelText + '\u00B0' + "F";
    }

    private IEnumerator GetWoeid()
    {
        // The location comes from LocationProvider, and a result of exactly zero on both axes is
        // treated as unavailable.
        Vector2 location = new Vector2(0f, 0f);
        
        //grabbing location from the location provider
        location = LocationProvider.Coordinates.coordinates;


        //if the location process is not working, hard coding location!!
        if(location == Vector2.zero)
        {
            // Fixed fallback coordinates, used whenever the provider reports zero.
            location = new Vector2(34.07387f, -118.24087f);
        }

        // Query for getting Woeid
        string query = "http://gws2.maps.yahoo.com/findlocation?pf=1&locale=en_US&flags=&offset=15&q="+location.x.ToString(System.Globalization.CultureInfo.InvariantCulture)+"%2c"+location.y.ToString(System.Globalization.CultureInfo.InvariantCulture)+"&gflags=R";

        // The query above formats the coordinates with invariant culture, so the decimal separator
        // is a dot whatever the device locale. %2c is the URL-encoded comma between latitude and
        // longitude.
        Log("Query with cordinates: " + query);
        
        WWW www = new WWW(query);

        // Yielding the WWW suspends the coroutine until the request completes; error is empty on
        // success.
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {  
            Log("Loaded following XML " + www.text);
            xmlDoc_woeid = new XmlDocument();
            // Clearing XmlResolver stops LoadXml from fetching external DTDs or entities that the
            // response refers to.
            xmlDoc_woeid.XmlResolver = null;
            xmlDoc_woeid.LoadXml(www.text);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc_woeid.NameTable);
            nsmgr.AddNamespace("ns1", "http://www.yahooapis.com/v1/base.rng");

            // The path has no namespace prefix, so it only matches ResultSet/Result/woeid elements
            // in no namespace, and the first Result found is used.
            XmlNode node = xmlDoc_woeid.SelectSingleNode("ResultSet/Result/woeid");
            if (node != null)
            {
                woeid = node.InnerText;
            }
            else
            {
                Log("GetWoeid xml error");
            }
            Log("woeid = " + woeid);
        }
        else
        {
            Log("GetWoeid ERROR: " + www.error);
        }
    }

	/// <summary>
    /// Re-calculates the condition and temperature of the weather at the
    /// current location.
    /// </summary>   
    private IEnumerator RecalculateWeather()
    {
        // Yielding the nested coroutine waits for GetWoeid to finish, so woeid is settled before
        // it is tested.
        yield return StartCoroutine(GetWoeid());

        // An empty id means no lookup has succeeded yet; the forecast request is then skipped and
        // no reactors fire.
        if (!string.IsNullOrEmpty(woeid))
        {
            WWW www = new WWW(url + woeid);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {  
                Log("Loaded following XML " + www.text);
                xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(www.text);
                // Both fields are filled from the freshly loaded document before FireReactors
                // reads them.
                condition = CalculateCondition();
                temperature = CalculateTemperature();

                Log("Temprature is " + temperature);
                Log("Condition is " + condition);
				
                FireReactors();
            }
            else
            {
                Log("RecalculateWeather ERROR: " + www.error);
            }
        }
    } 

    /// <summary>
    /// Calculates the temperature given the xml to parse
    /// </summary>
    /// <returns>The temperature.</returns>
    private int CalculateTemperature()
    {
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
        nsmgr.AddNamespace("yweather", "http://xml.weather.yahoo.com/ns/rss/1.0");
        
        XmlNode node = xmlDoc.SelectSingleNode("rss/channel/item/yweather:condition", nsmgr);
 
        // Reads the temp attribute of the condition element and converts it through a 16-bit
        // integer, so a value that is not a whole number throws.
        return Convert.ToInt16(node.Attributes.GetNamedItem("temp").Value);
    }
    
    private string GetTitle()
    {
        XmlNode node = xmlDoc.SelectSingleNode("rss/channel/item/title");
        return node.InnerText;
    }
    /// <summary>
    /// Calculates the condition given the xml to parse
    /// </summary>
    /// <returns>The condition.</returns>
    private string CalculateCondition()
    {
        //calculate night or day using sunrise and sunset
        
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
        nsmgr.AddNamespace("yweather", "http://xml.weather.yahoo.com/ns/rss/1.0");
        
        XmlNode sunrise_sunset = xmlDoc.SelectSingleNode("rss/channel/yweather:astronomy", nsmgr);

        string sunrise_time = sunrise_sunset.Attributes.GetNamedItem("sunrise").Value;
        // The feed gives only a time of day. It is prefixed with the second of the current date's
        // formats for this culture and parsed as today's sunrise.
        DateTime sunrise = DateTime.Parse(DateTime.Now.GetDateTimeFormats()[1] + " " + sunrise_time);
        Log("sunrise: " + sunrise);
        
        string sunset_time = sunrise_sunset.Attributes.GetNamedItem("sunset").Value;
        DateTime sunset = DateTime.Parse(DateTime.Now.GetDateTimeFormats()[1] + " " + sunset_time);
        Log("sunset: " + sunset);

        Log("Current Time: " + DateTime.Now);

        string day_night_state = string.Empty;

        // The three tests run in order and later ones override: at or before sunrise it is Night,
        // after sunrise Day, and after sunset Night again. With sunrise 6:00, sunset 19:00 and now
        // 12:00, the second test gives Day and the third does not apply; at 20:00 the third sets
        // Night.
        if (DateTime.Now.CompareTo(sunrise) < 1)
        {
            day_night_state = "Night";
        }

        if (DateTime.Now.CompareTo(sunrise) >= 1)
        {
            day_night_state = "Day";
        }

        if (DateTime.Now.CompareTo(sunset) >= 1)
        {
            day_night_state = "Night";
        }

        // Getting the specific weather condition
        XmlNode node = xmlDoc.SelectSingleNode("rss/channel/item/yweather:condition", nsmgr);
        // The numeric condition code picks one of the three groups below. A code not listed leaves
        // state empty, so the result is just Day or Night and no reactor list matches it.
        int code = Convert.ToInt16(node.Attributes.GetNamedItem("code").Value);
        string state = string.Empty;

        switch (code)
        {
            // rainy / snowy / sleety
            case 1: state = "Rainy"; break;
            case 2: state = "Rainy"; break;
            case 3: state = "Rainy"; break;
            case 4: state = "Rainy"; break;
            case 5: state = "Rainy"; break;
            case 6: state = "Rainy"; break;
            case 7: state = "Rainy"; break;
            case 8: state = "Rainy"; break;
            case 9: state = "Rainy"; break;
            case 10: state = "Rainy"; break;
            case 11: state = "Rainy"; break;
            case 12: state = "Rainy"; break;
            case 13: state = "Rainy"; break;
            case 14: state = "Rainy"; break;
            case 15: state = "Rainy"; break;
            case 16: state = "Rainy"; break;
            case 17: state = "Rainy"; break;
            case 18: state = "Rainy"; break;
            case 35: state = "Rainy"; break;
            case 37: state = "Rainy"; break;
            case 38: state = "Rainy"; break;
            case 39: state = "Rainy"; break;
            case 40: state = "Rainy"; break;
            case 41: state = "Rainy"; break;
            case 42: state = "Rainy"; break;
            case 43: state = "Rainy"; break;
            case 45: state = "Rainy"; break;
            case 46: state = "Rainy"; break;
            case 47: state = "Rainy"; break;

            // Cloudy
            case 19: state = "Cloudy"; break;
            case 20: state = "Cloudy"; break;
            case 21: state = "Cloudy"; break;
            case 22: state = "Cloudy"; break;
            case 23: state = "Cloudy"; break;
            case 26: state = "Cloudy"; break;
            case 27: state = "Cloudy"; break;
            case 28: state = "Cloudy"; break;
            case 29: state = "Cloudy"; break;
            case 30: state = "Cloudy"; break;
            case 44: state = "Cloudy"; break;	

            // Sunny / Cleary
            case 24: state = Sunny_Clear(day_night_state); break;
            // For these codes the result depends on the time of day: code 32 after sunrise gives
            // SunnyDay, and after sunset gives ClearNight.
            case 25: state = Sunny_Clear(day_night_state); break;
            case 31: state = Sunny_Clear(day_night_state); break;
            case 32: state = Sunny_Clear(day_night_state); break;
            case 33: state = Sunny_Clear(day_night_state); break;
            case 34: state = Sunny_Clear(day_night_state); break;
            case 36: state = Sunny_Clear(day_night_state); break;
        }
        // The concatenation forms the key that FireReactors switches on; for example, Rainy plus
        // Night gives RainyNight.
        return state + day_night_state;
    }

    /// <summary>
    /// Maps Day to Sunny and Night to Clear, so the clear-sky codes line up with the SunnyDay and
    /// ClearNight lists.
    /// </summary>
    private string Sunny_Clear(string Day_Night)
    {
        if (Day_Night.Equals("Day"))
        {
            return "Sunny";
        }
        if (Day_Night.Equals("Night"))
        {
            return "Clear";
        }

        return null;
    }
}
