// Stand-in placeholder of the Vectrosity plugin; its types land with their issue.
