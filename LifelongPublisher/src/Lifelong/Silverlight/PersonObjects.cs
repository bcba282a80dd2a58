/*
 * Loads a person's projects, field values and, on first use, the field definitions, raising Loaded
 * once every collection tracked by the current Fetch has finished. Person must be set before
 * Fetch. Each call replaces PersonProjects and PersonFieldValues and links the new values
 * collection to Person.
 */
using System;
using System.Collections.Generic;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight
{
    public class PersonObjects
    {
        public Person Person;
        public PersonFields PersonFields;
        public PersonFieldValues PersonFieldValues;
        public Projects PersonProjects;

        public bool IsLoaded;

        public event EventHandler Loaded;

        public void Fetch()
        {
            // Reset so callers see a loading state until the reads of this call finish.
            IsLoaded = false;
            LoadableObjects.Clear();
            Projects Projects = new Projects();
            PersonProjects = Projects;
            Projects.Loaded += new EventHandler(Item_Loaded);

            LoadableObjects.Add(Projects);

            PersonFieldValues = new PersonFieldValues();
            PersonFieldValues.Loaded += new EventHandler(Item_Loaded);

            LoadableObjects.Add(PersonFieldValues);

            // Field definitions are read only on the first Fetch and kept afterwards, so later
            // calls wait on two collections, not three.
            if (this.PersonFields == null)
            {
                this.PersonFields = new PersonFields();
                PersonFields.Loaded += new EventHandler(Item_Loaded);

                LoadableObjects.Add(PersonFields);
                PersonFields.ReadAll();
            }

            // Attached before the read starts, so Person holds the same collection that fills in.
            Person.PersonFieldValues = PersonFieldValues;
            Projects.ReadByPerson(this.Person.PersonId);
            PersonFieldValues.ReadByPerson(this.Person.PersonId);
        }

        /// <summary>
        /// Returns while any tracked collection still reports loading; the call that finds all done
        /// sets IsLoaded and raises Loaded.
        /// </summary>
        void Item_Loaded(object sender, EventArgs e)
        {
            foreach (var item in LoadableObjects)
            {
                if (item.CheckLoading())
                    return;
            }

            IsLoaded = true;

            if (Loaded != null)
                Loaded(this, null);
        }
        public List<ILoadable> LoadableObjects = new List<ILoadable>();
    }
}
